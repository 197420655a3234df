// Stand-in for UnityEngine.Video: nothing is decoded or drawn. A clip file is text,
// "WIDTH HEIGHT SECONDS"; a playing clip's time runs with game time.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public string url;
        public RenderTexture targetTexture;
        double length;
        public Texture texture { get; private set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; private set; }
        public event EventHandler loopPointReached;

        /// <summary>
        /// Unity prepares asynchronously and signals prepareCompleted. Here the clip text is read
        /// at once, so isPrepared is true on return, and a missing file only logs an error.
        /// </summary>
        public void Prepare()
        {
            if (!File.Exists(url))
            {
                Debug.LogError("VideoPlayer cannot read " + url);
                return;
            }
            var clip = File.ReadAllText(url).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            texture = new RenderTexture(int.Parse(clip[0]), int.Parse(clip[1]), 0);
            length = double.Parse(clip[2], CultureInfo.InvariantCulture);
            isPrepared = true;
        }

        public void Play()
        {
            if (time >= length) time = 0;
            isPlaying = true;
        }

        public void Pause() => isPlaying = false;

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        void Update()
        {
            if (!isPlaying) return;
            time = Math.Min(time + Time.deltaTime, length);
            if (time < length) return;
            isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}
