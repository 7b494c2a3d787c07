using UnityEngine;

/// <summary>
/// This is a placeholder class for GCM Notification.
/// </summary>
public class GCM {

}
