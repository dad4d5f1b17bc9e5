/*
 * Plays one audio file through a lazily created WaveOutEvent and briefly blocks the caller while
 * it plays. The device and reader are built on the first play. The PlaybackStopped handler
 * disposes both and sets them to null, so the next PlayAudio call builds fresh ones from the
 * stored path.
 */
using System.Threading;
using NAudio.Wave;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public class NAudioHelper
    {
        private WaveOutEvent outputDevice;
        private AudioFileReader audioFile;
        private string _audioFileDir;

        public NAudioHelper(string audioFileDir)
        {
            _audioFileDir = audioFileDir;
        }

        public void PlayAudio()
        {
            if (outputDevice == null)
            {
                outputDevice = new WaveOutEvent();
                // The handler is attached only when a device is created, so each device gets
                // exactly one subscription.
                outputDevice.PlaybackStopped += OnPlaybackStopped;
            }
            if (audioFile == null)
            {
                audioFile = new AudioFileReader(_audioFileDir);
                // Init runs only with a new reader; while a reader still exists, Play just resumes
                // the already initialised device.
                outputDevice.Init(audioFile);
            }
            outputDevice.Play();


            // Polls every 500 ms and gives up after 5000 ms; playback can continue after the
            // method returns. OnPlaybackStopped may clear outputDevice on another thread.
            int delayed = 0;
            while (outputDevice?.PlaybackState == PlaybackState.Playing)
            {
                if(delayed >= 5000)
                {
                    break;
                }
                Thread.Sleep(500);
                delayed += 500;
            }
        }

        private void OnPlaybackStopped(object sender, StoppedEventArgs args)
        {
            // Nulling both fields after disposal makes the next PlayAudio reopen the file; the
            // polling loop uses ?. because of this.
            outputDevice.Dispose();
            outputDevice = null;
            audioFile.Dispose();
            audioFile = null;
        }
    }
}
