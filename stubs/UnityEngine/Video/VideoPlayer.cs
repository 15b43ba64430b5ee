// Stand-in for UnityEngine.Video.VideoPlayer: playback state only, nothing is decoded or drawn.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }

    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

    // Derives from MonoBehaviour (Unity's derives from Behaviour) so that the engine loop runs its
    // Update, which advances the playback time with the frames. The time runs free of
    // Time.timeScale, as with Unity's default time reference.
    public sealed class VideoPlayer : MonoBehaviour
    {
        // Nothing is decoded, so a URL's video gets this length.
        const double UrlLength = 10.0;

        string urlValue = "";
        double time;
        bool playPending;
        readonly HashSet<ushort> mutedTracks = new HashSet<ushort>();

        public VideoSource source { get; set; } = VideoSource.VideoClip;
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        // Setting the URL makes it the source, as in Unity.
        public string url
        {
            get => urlValue;
            set
            {
                if (urlValue != (value ?? "")) isPrepared = isPlaying = false;
                urlValue = value ?? "";
                source = VideoSource.Url;
            }
        }

        public void SetDirectAudioMute(ushort trackIndex, bool mute)
        {
            if (mute) mutedTracks.Add(trackIndex);
            else mutedTracks.Remove(trackIndex);
        }

        // Only a URL source can have content here. A local file must exist; nothing is fetched from
        // the network.
        public void Prepare()
        {
            if (isPrepared || source != VideoSource.Url || urlValue == "") return;
            string path = urlValue.StartsWith("file://") ? urlValue.Substring(7) : urlValue;
            if (!path.Contains("://") && !File.Exists(path))
            {
                Debug.LogError("VideoPlayer cannot play url: " + urlValue + " (no such file)");
                return;
            }
            isPrepared = true;
        }

        public void Play()
        {
            playPending = false;
            Prepare();
            if (isPrepared) isPlaying = true;
        }

        public void Pause()
        {
            playPending = false;
            isPlaying = false;
        }

        public void Stop()
        {
            playPending = false;
            isPlaying = isPrepared = false;
            time = 0.0;
        }

        void OnEnable() => playPending = true;

        void OnDisable() => Stop();

        void Update()
        {
            if (playPending && playOnAwake) Play();
            playPending = false;
            if (!isPlaying) return;
            time += Time.unscaledDeltaTime * playbackSpeed;
            if (time < UrlLength) return;
            if (isLooping) time %= UrlLength;
            else
            {
                isPlaying = false;
                time = 0.0;
            }
        }
    }
}
