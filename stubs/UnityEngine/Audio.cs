// Stand-in for UnityEngine.AudioClip, AudioSource and AudioListener: state only, no sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);

        internal const int ChunkFrames = 4096;
        internal int samples, channels, frequency;
        internal bool stream;
        PCMReaderCallback reader;

        AudioClip() { }

        internal float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback)
        {
            string problem = lengthSamples <= 0 ? "Length of created clip must be larger than 0"
                : channels <= 0 ? "Number of channels in created clip must be greater than 0"
                : frequency <= 0 ? "Frequency in created clip must be greater than 0" : null;
            if (problem != null)
            {
                Debug.LogError(problem);
                return null;
            }
            var clip = new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, stream = stream, reader = pcmreadercallback };
            // A clip that is not streamed reads all its data at creation, as Unity does.
            if (!stream && pcmreadercallback != null)
                for (int from = 0; from < lengthSamples; ) from += clip.Read(from);
            return clip;
        }

        // Hands the reader callback the next chunk of sample frames from 'from'; returns the frames read.
        internal int Read(int from)
        {
            int frames = Math.Min(ChunkFrames, samples - from);
            if (reader == null || frames <= 0) return 0;
            reader(new float[frames * channels]);
            return frames;
        }
    }

    // Derives from MonoBehaviour (Unity's derives from Behaviour) so that the engine loop runs its
    // Update, which advances the playback time with the frames. Audio runs in real time, unaffected
    // by Time.timeScale, as in Unity.
    public class AudioSource : MonoBehaviour
    {
        AudioClip clipValue;
        float volumeValue = 1f, pitchValue = 1f, playTime;
        bool playing;
        int framesRead;
        readonly List<float> oneShotsLeft = new List<float>();

        public AudioClip clip
        {
            get => clipValue;
            set
            {
                if (value != clipValue) playing = false;
                clipValue = value;
            }
        }

        public float volume { get => volumeValue; set => volumeValue = Mathf.Clamp01(value); }
        public float pitch { get => pitchValue; set => pitchValue = Mathf.Clamp(value, -3f, 3f); }
        public bool isPlaying => playing || oneShotsLeft.Count > 0;

        public void Play()
        {
            if (clipValue == null) return;
            playing = true;
            playTime = 0f;
            framesRead = 0;
        }

        public void Stop()
        {
            playing = false;
            playTime = 0f;
            oneShotsLeft.Clear();
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            oneShotsLeft.Add(clip.length);
        }

        void OnDisable() => Stop();

        void Update()
        {
            float step = Time.unscaledDeltaTime * Mathf.Abs(pitchValue);
            for (int i = oneShotsLeft.Count - 1; i >= 0; i--)
                if ((oneShotsLeft[i] -= step) <= 0f) oneShotsLeft.RemoveAt(i);
            if (!playing) return;
            playTime += step;
            // A streamed clip pulls its data a chunk ahead of the playback position, one chunk a frame.
            if (clipValue.stream && framesRead < playTime * clipValue.frequency + AudioClip.ChunkFrames)
                framesRead += clipValue.Read(framesRead);
            if (playTime >= clipValue.length) playing = false;
        }
    }

    public sealed class AudioListener : Behaviour { }
}
