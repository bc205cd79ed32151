// Stand-in for UnityEngine's AudioClip, AudioSource and AudioListener: clip lengths from WAV headers, playback timed on the engine clock, no sound.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        // Reads the RIFF chunks "fmt " (channels, rate, bits) and "data" (size).
        internal static AudioClip FromFile(string file)
        {
            var clip = new AudioClip();
            using (var r = new BinaryReader(File.OpenRead(file)))
            {
                r.ReadBytes(12);
                int bits = 16, dataBytes = 0;
                while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                {
                    string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                    int size = r.ReadInt32();
                    long next = r.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        r.ReadInt16();
                        clip.channels = r.ReadInt16();
                        clip.frequency = r.ReadInt32();
                        r.ReadBytes(6);
                        bits = r.ReadInt16();
                    }
                    else if (id == "data") dataBytes = size;
                    r.BaseStream.Position = Math.Min(next, r.BaseStream.Length);
                }
                int frame = Math.Max(1, clip.channels * bits / 8);
                clip.samples = dataBytes / frame;
                clip.length = clip.frequency > 0 ? (float)clip.samples / clip.frequency : 0f;
            }
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        float m_start = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        public void Play() { m_start = Time.time; }
        public void Stop() { m_start = -1f; }

        // Playing from Play until the clip's length (at this pitch) has passed on the engine clock; always when looping.
        public bool isPlaying
        {
            get
            {
                if (m_start < 0f || clip == null) return false;
                return loop || Time.time - m_start < clip.length / Math.Max(Math.Abs(pitch), 0.01f);
            }
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
