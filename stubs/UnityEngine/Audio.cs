// Stand-in for Unity's engine API: audio clips and sources (no sound is played; a clip's length comes from its WAV header).
using System;
using System.Text;

namespace UnityEngine
{
    public enum AudioType { WAV }

    public class AudioClip : Object
    {
        public float length { get; }

        internal AudioClip(byte[] wav)
        {
            int byteRate = 0;
            for (long pos = 12; pos + 8 <= wav.Length;)
            {
                string id = Encoding.ASCII.GetString(wav, (int)pos, 4);
                long size = BitConverter.ToUInt32(wav, (int)pos + 4);
                pos += 8;
                if (id == "fmt ") byteRate = BitConverter.ToInt32(wav, (int)pos + 8);
                if (id == "data")
                {
                    length = (float)Math.Min(size, wav.Length - pos) / byteRate;
                    break;
                }
                pos += size + (size & 1);
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying here stays true until Stop; in Unity it turns false once a non-looping clip
        /// ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
