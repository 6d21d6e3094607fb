// Stand-in for the MasterAudio plug-in (the audio device): a played sound is printed unless sounds
// are muted.
using System;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static bool Ready
        {
            get { return true; }
        }

        public static bool SoundsMuted { get; set; }

        public static bool MusicMuted { get; set; }

        public static void PlaySound(string soundName)
        {
            if (!SoundsMuted)
            {
                Console.WriteLine("[sound] " + soundName);
            }
        }
    }
}
