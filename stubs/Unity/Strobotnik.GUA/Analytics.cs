// Stand-in for Strobotnik's Google Universal Analytics: analytics are not rebuilt, a hit goes nowhere.
namespace Strobotnik.GUA.Analytics
{
    // The app writes `using Strobotnik.GUA.Analytics;` and then calls `gua.sendEventHit`, so Analytics is a namespace here.
#pragma warning disable CS8981
    public static class gua
    {
        public static void sendEventHit(string eventCategory, string eventAction, string eventLabel, int eventValue) { }
    }
}
