/*
 * Reads device details from Unity's SystemInfo and Screen once, when the single shared instance is
 * built on first use of the class. The setters are private, so the values stay fixed afterwards.
 */
using UnityEngine;

// The device this app runs on, as the login request describes it.
public class DeviceData
{
    private static readonly DeviceData instance = new DeviceData();

    public static DeviceData Instance
    {
        get
        {
            return instance;
        }
    }

    public string deviceId { get; private set; }
    public string manufacturer { get; private set; }
    public string model { get; private set; }
    public string os { get; private set; }
    public string osVersion { get; private set; }
    public string screenSize { get; private set; }

    private DeviceData()
    {
        deviceId = SystemInfo.deviceUniqueIdentifier;
        model = SystemInfo.deviceModel;
        manufacturer = firstWord(model);
        os = firstWord(SystemInfo.operatingSystem);
        // The version is whatever follows the first word, trimmed. For example, "Android OS 10"
        // gives os "Android" and osVersion "OS 10".
        osVersion = SystemInfo.operatingSystem.Substring(os.Length).Trim();
        // This is taken at construction, for example "1080x1920", and is not refreshed if the
        // resolution changes later.
        screenSize = Screen.width + "x" + Screen.height;
    }

    private static string firstWord(string text)
    {
        int space = text.IndexOf(' ');
        // If there is no space, or the text starts with one (index 0), the whole text is returned.
        return space > 0 ? text.Substring(0, space) : text;
    }
}
