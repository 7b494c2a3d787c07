// Stand-in for the F.O.X SDK's FoxPlugin facade (ad-conversion tracking), which the game calls as
// FoxPlugin.sendLtv. Nothing is sent: the call is logged on one line and never reaches the game's
// FoxPluginIOS, whose native imports do not exist off-device.
using UnityEngine;

public static class FoxPlugin
{
	public static void sendLtv(int ltvId) { Debug.Log("[FOX] sendLtv " + ltvId); }
}
