// Stand-in for VoxelBusters' Native Plugins (rate-my-app only): there is no app store here, so the rating dialog is never shown and its delegate is only kept.
namespace VoxelBusters.NativePlugins
{
    public interface IRateMyAppDelegate
    {
        bool CanShowRateMyAppDialog();
        void OnBeforeShowingRateMyAppDialog();
    }

    public class RateMyApp
    {
        public IRateMyAppDelegate Delegate { get; set; }
    }

    public class UtilityBinding
    {
        public RateMyApp RateMyApp { get; } = new RateMyApp();
    }

    public static class NPBinding
    {
        public static UtilityBinding Utility { get; } = new UtilityBinding();
    }

    public class RateMyAppSettings
    {
        public string Message { get; set; } = "";
    }

    public class UtilitySettings
    {
        public RateMyAppSettings RateMyApp { get; } = new RateMyAppSettings();
    }

    public static class NPSettings
    {
        public static UtilitySettings Utility { get; } = new UtilitySettings();
    }
}
