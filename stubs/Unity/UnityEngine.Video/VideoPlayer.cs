// Stand-in for UnityEngine.Video: a video player that decodes nothing; a played video is of zero length, so it prepares, starts and reaches its end over the next frames.
using System;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public sealed class VideoClip : Object
    {
        public double length { get { return 0d; } }
        public uint width { get; set; }
        public uint height { get; set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [SerializeField] VideoSource m_Source;
        [SerializeField] VideoClip m_VideoClip;
        [SerializeField] string m_Url = "";
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Looping;
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] Camera m_TargetCamera;
        bool preparing, startPending, endPending;
        double position;
        /// <summary>
        /// Only audio track 0 exists, so other tracks read 0 and ignore writes, whereas Unity's
        /// player keeps one volume for each audio track of the source.
        /// </summary>
        float[] volumes = { 1f };
        Texture shown;

        /// <summary>
        /// This is the only event raised here, whereas Unity's VideoPlayer also raises
        /// prepareCompleted, started and errorReceived.
        /// </summary>
        public event EventHandler loopPointReached;

        public VideoSource source { get { return m_Source; } set { m_Source = value; } }
        public string url { get { return m_Url; } set { m_Url = value; isPrepared = false; } }
        public Camera targetCamera { get { return m_TargetCamera; } set { m_TargetCamera = value; } }

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool canSetTime { get { return true; } }
        public double length { get { return m_Source == VideoSource.VideoClip && m_VideoClip != null ? m_VideoClip.length : 0d; } }
        public double time { get { return position; } set { position = Math.Max(0d, Math.Min(value, length)); } }
        public uint width { get { return m_VideoClip != null ? m_VideoClip.width : 0u; } }
        public uint height { get { return m_VideoClip != null ? m_VideoClip.height : 0u; } }

        /// <summary>The frame shown: the target texture, else a blank texture of the clip's size once prepared.</summary>
        public Texture texture
        {
            get
            {
                if (m_TargetTexture != null) return m_TargetTexture;
                if (!isPrepared) return null;
                return shown ?? (shown = new RenderTexture((int)Math.Max(2u, width), (int)Math.Max(2u, height), 0));
            }
        }

        void OnEnable() { if (m_PlayOnAwake) Play(); }
        void OnDisable() { Stop(); }

        public void Prepare() { if (!isPrepared) preparing = true; }

        public void Play()
        {
            if (isPlaying && !isPaused) return;
            if (!isPrepared) preparing = true;
            if (!isPaused) startPending = true;
            isPlaying = true;
            isPaused = false;
        }

        public void Pause()
        {
            if (!isPrepared) preparing = true;
            isPaused = true;
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = isPaused = preparing = startPending = endPending = false;
            isPrepared = false;
            position = 0d;
        }

        public float GetDirectAudioVolume(ushort trackIndex) { return trackIndex < volumes.Length ? volumes[trackIndex] : 0f; }

        public void SetDirectAudioVolume(ushort trackIndex, float volume) { if (trackIndex < volumes.Length) volumes[trackIndex] = Mathf.Clamp01(volume); }

        void Update()
        {
            if (endPending)
            {
                endPending = false;
                position = length;
                if (!m_Looping) isPlaying = false;
                loopPointReached?.Invoke(this);
                return;
            }
            if (preparing)
            {
                preparing = false;
                isPrepared = true;
            }
            if (startPending && isPlaying && isPrepared)
            {
                startPending = false;
                endPending = true;
            }
        }
    }
}
