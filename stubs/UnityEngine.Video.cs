// Stand-in for Unity's video module (UnityEngine.Video): the player times its clip in frame time
// and decodes nothing. Not Unity.
namespace UnityEngine.Video
{
    /// <summary>A video of a given length in seconds.</summary>
    public class VideoClip : Object
    {
        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }

        public double length { get; }
    }

    /// <summary>Prepares a clip over one frame, then plays it once to its end.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private bool _preparing;
        private double _time;

        public event EventHandler prepareCompleted;

        public event EventHandler loopPointReached;

        public VideoClip clip { get; set; }

        public RenderTexture targetTexture { get; set; }

        public bool isPlaying { get; private set; }

        public void Prepare() => _preparing = true;

        public void Play() => isPlaying = true;

        public void Stop()
        {
            isPlaying = false;
            _time = 0;
        }

        internal override void Tick()
        {
            if (_preparing)
            {
                _preparing = false;
                prepareCompleted?.Invoke(this);
            }
            else if (isPlaying && (_time += Time.deltaTime) >= clip.length)
            {
                Stop();
                loopPointReached?.Invoke(this);
            }
        }
    }
}
