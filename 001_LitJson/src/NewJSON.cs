using UnityEngine;

// The JSON decoder under the name NoahHandler uses for the Noah SDK callbacks.
public class NewJSON : JSON
{
}
