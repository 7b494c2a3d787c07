/*
 * Holds one global flag, IS_CONNECT, which starts as false.
 */
using UnityEngine;

public class Define
{
	public static bool IS_CONNECT = false;
}
