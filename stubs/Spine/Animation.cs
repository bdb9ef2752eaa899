// Stand-in for the Spine runtime's animations (not on NuGet): a named duration with linear bone rotate/translate keys and timed events.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string Name { get; private set; }
        public float Duration { get; internal set; }
        internal readonly List<BoneTimeline> timelines = new List<BoneTimeline>();
        internal readonly List<Event> events = new List<Event>();

        public Animation(string name)
        {
            Name = name;
        }

        /// <summary>Poses the skeleton's bones at the given time, blending from their current pose by alpha.</summary>
        internal void Apply(Skeleton skeleton, float time, float alpha)
        {
            foreach (BoneTimeline timeline in timelines)
                timeline.Apply(skeleton, time, alpha);
        }
    }

    /// <summary>Keys of one bone: angles (rotate) or x/y offsets (translate) from its setup pose, interpolated linearly.</summary>
    internal class BoneTimeline
    {
        readonly int boneIndex;
        readonly bool rotate;
        internal readonly float[] times;
        internal readonly float[,] values;

        internal BoneTimeline(int boneIndex, bool rotate, int keyCount)
        {
            this.boneIndex = boneIndex;
            this.rotate = rotate;
            times = new float[keyCount];
            values = new float[keyCount, 2];
        }

        internal void Apply(Skeleton skeleton, float time, float alpha)
        {
            if (times.Length == 0 || time < times[0])
                return;
            int i = 0;
            while (i < times.Length - 1 && times[i + 1] <= time)
                i++;
            float v0 = values[i, 0], v1 = values[i, 1];
            if (i < times.Length - 1)
            {
                float t = (time - times[i]) / (times[i + 1] - times[i]);
                v0 += (values[i + 1, 0] - v0) * t;
                v1 += (values[i + 1, 1] - v1) * t;
            }
            Bone bone = skeleton.Bones[boneIndex];
            if (rotate)
            {
                bone.rotation += (bone.Data.rotation + v0 - bone.rotation) * alpha;
            }
            else
            {
                bone.x += (bone.Data.x + v0 - bone.x) * alpha;
                bone.y += (bone.Data.y + v1 - bone.y) * alpha;
            }
        }
    }
}
