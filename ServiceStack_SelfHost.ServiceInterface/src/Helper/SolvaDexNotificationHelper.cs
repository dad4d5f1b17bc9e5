using System.Media;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    /// <summary>
    /// The sound file is given once, when the helper is built, and reused for every play.
    /// </summary>
    public class SolvaDexNotificationHelper
    {
        private SoundPlayer _Player;
        
        public SolvaDexNotificationHelper(string filePath)
        {
            _Player = new SoundPlayer(filePath);
            // Loads now, so a missing file fails here, in the caller's try (Mono's LoadAsync and
            // Play would fail on a pool thread and end the process).
            _Player.Load();
        }

        /// <summary>
        /// Play notification
        /// </summary>
        /// <param name="IsSyncPlay">True - play notification and wait while the sound plays; False - play notification and don't wait.</param>
        public void PlayNotificationSound(bool IsSyncPlay)
        {
            if (IsSyncPlay)
            {
                _Player.PlaySync();
            }
            else
            {
                _Player.Play();
            }
        }
    }    
}
