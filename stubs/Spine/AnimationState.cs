// Stand-in for the Spine runtime's animation state (not on NuGet): tracks that play, queue and crossfade animations and call Event/Complete back at the times the skeleton file gives.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Event
    {
        public float Time { get; private set; }
        internal string stringValue;

        public Event(EventData data, float time)
        {
            Time = time;
            stringValue = data.stringValue;
        }
    }

    public class AnimationStateData
    {
        public SkeletonData SkeletonData { get; private set; }
        internal float defaultMix;

        /// <summary>Crossfade time in seconds between any two animations.</summary>
        public float DefaultMix
        {
            get { return defaultMix; }
            set { defaultMix = value; }
        }

        public AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData;
        }
    }

    public class TrackEntry
    {
        public Animation Animation { get; private set; }
        internal bool Loop { get; private set; }
        internal float TrackTime { get; set; }

        internal float delay;
        internal bool completed;
        internal TrackEntry next, mixingFrom;
        internal float mixTime, mixDuration;

        internal TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
        }

        /// <summary>Time within the animation: wraps when looping, holds the last pose otherwise.</summary>
        internal float AnimationTime
        {
            get
            {
                float duration = Animation.Duration;
                if (duration <= 0)
                    return 0;
                return Loop ? TrackTime % duration : Math.Min(TrackTime, duration);
            }
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        /// <summary>An animation has played to its end (each loop, for a looping one).</summary>
        public event TrackEntryDelegate Complete;
        /// <summary>The animation passed one of its keyed events.</summary>
        public event TrackEntryEventDelegate Event;

        readonly AnimationStateData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        // Callbacks collected during Update and made once the tracks are consistent, so handlers may change them.
        readonly List<(TrackEntry entry, Event e)> pending = new List<(TrackEntry, Event)>();

        public AnimationState(AnimationStateData data)
        {
            this.data = data;
        }

        /// <summary>Plays the animation now on the track, dropping what was queued there; the one playing fades out.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(FindAnimation(animationName), loop);
            Start(trackIndex, entry, trackIndex < tracks.Count ? tracks[trackIndex] : null);
            return entry;
        }

        /// <summary>
        /// Queues the animation after the last one on the track: delay seconds after that one starts, or, with
        /// delay &lt;= 0, when it ends (at the end of its current loop when looping). On an empty track it plays now.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry(FindAnimation(animationName), loop) { delay = delay };
            TrackEntry last = trackIndex < tracks.Count ? tracks[trackIndex] : null;
            if (last == null)
            {
                Start(trackIndex, entry, null);
                return entry;
            }
            while (last.next != null)
                last = last.next;
            last.next = entry;
            return entry;
        }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null)
                    continue;
                if (entry.mixingFrom != null)
                {
                    entry.mixingFrom.TrackTime += delta;
                    entry.mixTime += delta;
                    if (entry.mixTime >= entry.mixDuration)
                        entry.mixingFrom = null;
                }
                Advance(i, entry, delta);
            }

            var calls = pending.ToArray();
            pending.Clear();
            foreach (var call in calls)
            {
                if (call.e != null)
                    Event?.Invoke(call.entry, call.e);
                else
                    Complete?.Invoke(call.entry);
            }
        }

        /// <summary>Poses the skeleton from its setup pose with every track, crossfading from the animation being replaced.</summary>
        public bool Apply(Skeleton skeleton)
        {
            skeleton.SetBonesToSetupPose();
            bool applied = false;
            foreach (TrackEntry entry in tracks)
            {
                if (entry == null)
                    continue;
                float alpha = 1;
                if (entry.mixingFrom != null)
                {
                    entry.mixingFrom.Animation.Apply(skeleton, entry.mixingFrom.AnimationTime, 1);
                    alpha = entry.mixTime / entry.mixDuration;
                }
                entry.Animation.Apply(skeleton, entry.AnimationTime, alpha);
                applied = true;
            }
            return applied;
        }

        Animation FindAnimation(string animationName)
        {
            Animation animation = data.SkeletonData.FindAnimation(animationName);
            if (animation == null)
                throw new ArgumentException("Animation not found: " + animationName, "animationName");
            return animation;
        }

        void Start(int trackIndex, TrackEntry entry, TrackEntry from)
        {
            while (tracks.Count <= trackIndex)
                tracks.Add(null);
            if (from != null)
            {
                from.next = null;
                from.mixingFrom = null;
                float mix = data.defaultMix;
                if (mix > 0)
                {
                    entry.mixingFrom = from;
                    entry.mixDuration = mix;
                }
            }
            tracks[trackIndex] = entry;
        }

        /// <summary>Moves the entry on by delta, collecting its events and completions, and hands over to the queued entry when it is due.</summary>
        void Advance(int trackIndex, TrackEntry entry, float delta)
        {
            float last = entry.TrackTime, now = last + delta;
            float end = float.MaxValue;
            TrackEntry next = entry.next;
            if (next != null)
            {
                float duration = entry.Animation.Duration;
                if (next.delay > 0)
                    end = next.delay;
                else if (!entry.Loop)
                    end = Math.Max(duration, last);
                else
                    end = duration > 0 ? ((float)Math.Floor(last / duration) + 1) * duration : last;
            }
            float upto = Math.Min(now, end);
            Collect(entry, last, upto);
            entry.TrackTime = upto;
            if (now >= end)
            {
                Start(trackIndex, next, entry);
                Advance(trackIndex, next, now - end);
            }
        }

        /// <summary>Events keyed in [from, to) of the entry's time (wrapping each loop), and a completion at each end reached.</summary>
        void Collect(TrackEntry entry, float from, float to)
        {
            float duration = entry.Animation.Duration;
            List<Event> events = entry.Animation.events;
            if (!entry.Loop || duration <= 0)
            {
                // Reaching the end also takes the events keyed at the very end.
                float eventsTo = !entry.completed && to >= duration ? float.PositiveInfinity : to;
                foreach (Event e in events)
                    if (e.Time >= from && e.Time < eventsTo)
                        pending.Add((entry, e));
                if (!entry.completed && to >= duration && (to > from || duration <= 0))
                {
                    entry.completed = true;
                    pending.Add((entry, null));
                }
                return;
            }
            float loopStart = (float)Math.Floor(from / duration) * duration;
            while (loopStart < to)
            {
                float loopEnd = loopStart + duration;
                foreach (Event e in events)
                {
                    float t = loopStart + e.Time;
                    if (t >= from && t < to && e.Time < duration)
                        pending.Add((entry, e));
                }
                if (loopEnd > from && loopEnd <= to)
                    pending.Add((entry, null));
                loopStart = loopEnd;
            }
        }
    }
}
