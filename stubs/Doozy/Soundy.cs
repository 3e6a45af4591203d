// Stand-in for the Doozy UI kit's sound manager (Doozy.Engine.Soundy.SoundyManager), which plays
// the UI's sounds: only the members the project's files call. Soundy plays nothing while muted.
using UnityEngine;

namespace Doozy.Engine.Soundy
{
    public static class SoundyManager
    {
        public static bool IsMuted { get; private set; }

        public static void MuteAllSounds()
        {
            IsMuted = true;
            Debug.Log("[soundy] all sounds muted");
        }

        public static void UnmuteAllSounds()
        {
            IsMuted = false;
            Debug.Log("[soundy] all sounds unmuted");
        }
    }
}
