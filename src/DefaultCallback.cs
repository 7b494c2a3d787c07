using UnityEngine;

// Called back by NoahHandler when the connection to Noah succeeds.
public delegate void DefaultCallback();
