// Stand-in for NativeCamera: the machine's cameras come from WebCamTexture; a desktop has no permission prompts or settings page, so access is granted.
using UnityEngine;

public static class NativeCamera
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public static bool DeviceHasCamera() { return WebCamTexture.devices.Length > 0; }
    public static Permission CheckPermission(bool isPicturePermission) { return Permission.Granted; }
    public static Permission RequestPermission(bool isPicturePermission) { return Permission.Granted; }
    public static bool CanOpenSettings() { return false; }
    public static void OpenSettings() { }
}
