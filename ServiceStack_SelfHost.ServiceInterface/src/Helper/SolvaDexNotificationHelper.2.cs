/*
 * Wraps a SoundPlayer for one sound file: loading starts in the background at construction, and
 * the flag chooses whether playback blocks the caller.
 */
using System.Media;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public class SolvaDexNotificationHelper
    {
        private SoundPlayer _Player;

        public SolvaDexNotificationHelper(string filePath)
        {
            _Player = new SoundPlayer(filePath);
            _Player.LoadAsync();
        }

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
