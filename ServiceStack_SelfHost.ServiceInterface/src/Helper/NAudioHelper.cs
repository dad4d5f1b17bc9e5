/*
 * Plays the audio file at the path given to the constructor through NAudio and blocks the caller
 * while it plays, for at most about five seconds. The output device and file reader are created on
 * first use and kept for later calls. The PlaybackStopped handler disposes both and clears the
 * fields, so the next call builds them again.
 */
using NAudio.Wave;
using System.Threading;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public class NAudioHelper
    {
        private WaveOutEvent outputDevice;
        private AudioFileReader audioFile;
        private string _audioFileDir;

        public NAudioHelper(string audioFileDir) {
            _audioFileDir = audioFileDir;
        }

        public void PlayAudio()
        {

            if (outputDevice == null)
            {
                outputDevice = new WaveOutEvent();
                outputDevice.PlaybackStopped += OnPlaybackStopped;
            }
            if (audioFile == null)
            {
                audioFile = new AudioFileReader(_audioFileDir);
                outputDevice.Init(audioFile);
            }
            outputDevice.Play();
            int totalTimePlayed = 0;  //Play up to 5s
            // The device is read once per test, because OnPlaybackStopped can clear outputDevice
            // on another thread while this loop waits.
            while (outputDevice?.PlaybackState == PlaybackState.Playing)
            {
                // Polling every 500 ms, the wait ends after ten sleeps (5000 ms). Breaking only
                // stops waiting; the sound keeps playing on the device.
                if (totalTimePlayed >= (5 * 1000))
                {
                    break;
                }
                else
                {
                    Thread.Sleep(500);
                    totalTimePlayed += 500;
                }
            }
        }

        private void OnPlaybackStopped(object sender, StoppedEventArgs args)
        {
            outputDevice.Dispose();
            outputDevice = null;
            audioFile.Dispose();
            audioFile = null;
        }
    }
}
