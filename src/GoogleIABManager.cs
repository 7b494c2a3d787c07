/*
 * Empty subclass of AbstractManager that adds no members or behaviour of its own.
 */
using UnityEngine;
using Prime31;


public class GoogleIABManager : AbstractManager
{
}
