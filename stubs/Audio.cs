// A stand-in of the Unity engine's audio and Resources: clips are 16-bit PCM WAV files read from
// Resources/ beside the program, and EngineHost.Frame mixes the sounding sources once a frame.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class AudioSettings
    {
        public static int outputSampleRate = 48000;
    }

    public class AudioClip : Object
    {
        public int channels;
        public int frequency;
        /// <summary>Interleaved samples, -1 to 1.</summary>
        internal float[] data;

        public int samples { get { return data.Length / channels; } }
        public float length { get { return (float)samples / frequency; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>Seconds of the clip played so far.</summary>
        public float time;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null)
                return;
            time = 0;
            isPlaying = true;
            Debug.Log(name + " plays " + clip.name);
        }

        /// <summary>Adds this frame's part of the clip to the two-channel buffer, then moves on.</summary>
        internal void Mix(float[] data, int rate, float deltaTime)
        {
            if (!isPlaying)
                return;
            for (int k = 0; k < data.Length / 2; k++)
            {
                int index = (int)((time + (double)k / rate) * clip.frequency);
                if (index >= clip.samples)
                    break;
                for (int channel = 0; channel < 2; channel++)
                    data[k * 2 + channel] += clip.data[index * clip.channels + channel % clip.channels];
            }
            time += deltaTime;
            isPlaying = time < clip.length;
        }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/path.wav beside the program as an AudioClip; null when missing.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".wav");
            if (typeof(T) != typeof(AudioClip) || !File.Exists(file))
                return null;
            using (var reader = new BinaryReader(File.OpenRead(file)))
            {
                var clip = new AudioClip { name = Path.GetFileNameWithoutExtension(file) };
                reader.ReadBytes(12); // "RIFF", size, "WAVE"
                while (clip.data == null)
                {
                    var id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int size = reader.ReadInt32();
                    if (id == "fmt ")
                    {
                        reader.ReadInt16(); // PCM
                        clip.channels = reader.ReadInt16();
                        clip.frequency = reader.ReadInt32();
                        reader.ReadBytes(size - 8);
                    }
                    else if (id == "data")
                    {
                        clip.data = new float[size / 2];
                        for (int i = 0; i < clip.data.Length; i++)
                            clip.data[i] = reader.ReadInt16() / 32768f;
                    }
                    else
                        reader.ReadBytes(size + size % 2);
                }
                return clip as T;
            }
        }

        public static void UnloadUnusedAssets()
        {
        }
    }
}
