using UnityEngine;

/// <summary>
/// Opens the app's Android settings page so the player can grant a denied permission.
/// </summary>
public partial class PermissionMarkedView
{
  private void OpenApplicationSettingsPage()
  {
    using (var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
    using (var activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
    using (var uriClass = new AndroidJavaClass("android.net.Uri"))
    using (var uri = uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", activity.Call<string>("getPackageName"), null))
    using (var intent = new AndroidJavaObject("android.content.Intent", "android.settings.APPLICATION_DETAILS_SETTINGS", uri))
    {
      // FLAG_ACTIVITY_NEW_TASK
      intent.Call<AndroidJavaObject>("addFlags", 0x10000000);
      activity.Call("startActivity", intent);
    }
  }
}
