// Stand-in for Unity's UnityEngine.Video.VideoPlayer: not Unity's code; only the members the game calls. No video data: a played video is of length zero and reaches its end on the next frame.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        readonly Dictionary<ushort, float> m_Volumes = new Dictionary<ushort, float>();

        static VideoPlayer()
        {
            EngineLoop.UpdateHooks.Add(StepAll);
        }

        public event EventHandler loopPointReached;
        bool isPlaying;

        public void Play() => isPlaying = isActiveAndEnabled;

        public void Pause() => isPlaying = false;

        public void SetDirectAudioVolume(ushort trackIndex, float volume) => m_Volumes[trackIndex] = volume;

        static void StepAll()
        {
            foreach (Object o in EngineLoop.LiveObjects(typeof(VideoPlayer)))
            {
                if (o is VideoPlayer v && v.isPlaying && v.isActiveAndEnabled)
                {
                    v.isPlaying = false;
                    v.loopPointReached?.Invoke(v);
                }
            }
        }
    }
}
