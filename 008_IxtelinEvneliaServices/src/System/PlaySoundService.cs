/*
 * Plays the sound file named after the SoundType value from the Sounds folder beside the program
 * on a pool thread; the returned task completes when playback ends.
 */
using Ixtelin.Evnelia.Model.System;
using System;
using System.IO;
using System.Media;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.System
{
    /// <summary>
    /// Plays the UI sound effects (Sounds\&lt;SoundType&gt;.wav beside the program) unless the user turned them off
    /// </summary>
    public static class PlaySoundService
    {
        public static bool EnableSound { get; set; } = true;

        public static Task PlaySoundAsync(SoundType soundType)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sounds", soundType + ".wav");
            if (!EnableSound || soundType == SoundType.None || !File.Exists(path))
            {
                // Disabled sound, SoundType.None or a missing file yield an already completed
                // task, and nothing is played.
                return Task.FromResult(0);
            }
            return Task.Run(() =>
            {
                using (SoundPlayer player = new SoundPlayer(path))
                {
                    player.PlaySync();
                }
            });
        }
    }
}
