// Stand-in for DarkTonic's Master Audio: no sound groups are set up and there is no audio output here, so a sound plays silently.
namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static void PlaySound(string soundGroupName) { }
    }
}
