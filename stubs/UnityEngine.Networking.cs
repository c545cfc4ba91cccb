// Stand-in for the Unity engine's web requests, as the plugin uses them to load audio files: a
// file:// request reads the file and decodes it with NLayer, so that the clip's length comes from it.
using System;
using NLayer;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            DataProcessingError
        }

        internal AudioClip clip;

        internal UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }

        // The stand-in does the whole request here, so the operation it answers is already done.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A file that is missing or does not decode fails with the reason in error.
            try
            {
                using (MpegFile mpeg = new MpegFile(new Uri(url).LocalPath))
                {
                    float[] buffer = new float[4096];
                    long samples = 0;
                    int read;
                    while ((read = mpeg.ReadSamples(buffer, 0, buffer.Length)) > 0)
                        samples += read;
                    clip = new AudioClip((float)samples / mpeg.Channels / mpeg.SampleRate);
                    result = Result.Success;
                }
            }
            catch (Exception exception)
            {
                result = Result.DataProcessingError;
                error = exception.Message;
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation
    {
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri);
        }
    }

    public class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www)
        {
            return www.clip;
        }
    }
}
