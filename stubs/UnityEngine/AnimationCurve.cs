// Stands in for Unity's engine: written from this project's callers.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keyframe holds only time and value here, so curves always ease flat; Unity's Keyframe also
    /// carries tangents that Evaluate follows.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Keys with flat tangents: a smooth ease from key to key, held flat outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0f;
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time < keys[i].time)
                {
                    var t = (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * t * t * (3f - 2f * t);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
