// Stand-in for the Unity engine's VideoPlayer (no decoder here): it plays through time for the
// length read from the file's header (an MP4 mvhd box) and says on Debug.Log when it can't read one.
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoRenderMode { MaterialOverride = 3 }
    public enum VideoAudioOutputMode { AudioSource = 1 }

    public class VideoPlayer : Behaviour
    {
        string u = "";
        public VideoRenderMode renderMode;
        public Renderer targetMaterialRenderer;
        public string targetMaterialProperty;
        public VideoAudioOutputMode audioOutputMode;
        public bool playOnAwake = true;
        public double time;
        public ushort controlledAudioTrackCount = 1;
        AudioSource target;
        bool playing;
        /// <summary>Seconds, from the header; 0 where it can't be read.</summary>
        public double length { get; private set; }
        public bool isPlaying { get { return playing; } }
        public string url
        {
            get { return u; }
            set
            {
                u = value ?? "";
                string path = u.StartsWith("file://") ? u.Substring(7) : u;
                length = File.Exists(path) ? MovieTexture.Mp4Length(File.ReadAllBytes(path)) : 0;
                if (length <= 0) Debug.Log("VideoPlayer: no length in the header of " + u);
            }
        }
        public void SetTargetAudioSource(ushort track, AudioSource source) { target = source; }
        public void EnableAudioTrack(ushort track, bool enabled) { }
        public void Play() { playing = true; }
        public void Pause() { playing = false; }
        public void Stop() { playing = false; time = 0; }
        internal void Tick()
        {
            if (!playing || !enabled) return;
            time += Time.deltaTime;
            if (time < length) return;
            playing = false; time = 0;
        }
    }
}
