using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    /// <summary>
    /// Runs tweens of float and Vector2 members. Durations and delays are in milliseconds;
    /// Update takes the frame time in seconds.
    /// </summary>
    public class Tweener
    {
        private readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Tweens the member named by expression (a member chain such as a => a.Position.Y, or a
        /// closure such as _ => crate.lid.Y) from its value when the tween begins to toValue.
        /// </summary>
        public Tween TweenTo<TTarget, TMember>(TTarget target, Expression<Func<TTarget, TMember>> expression, TMember toValue, float duration, float delay = 0) where TTarget : class
        {
            var member = new MemberPath(expression, target);
            Func<TMember, TMember, float, TMember> lerp = Lerp<TMember>();
            TMember from = default(TMember);
            var tween = new Tween(duration, delay,
                () => from = (TMember)member.Get(),
                t => member.Set(lerp(from, toValue, t)));
            tweens.Add(tween);
            return tween;
        }

        public void Update(float deltaTime)
        {
            // A copy, because callbacks may start or cancel tweens while this loop runs.
            foreach (Tween tween in tweens.ToArray())
            {
                tween.Update(deltaTime * 1000);
            }
            tweens.RemoveAll(t => t.Done);
        }

        public void CancelAll()
        {
            foreach (Tween tween in tweens)
            {
                tween.Cancel();
            }
            tweens.Clear();
        }

        private static Func<T, T, float, T> Lerp<T>()
        {
            if (typeof(T) == typeof(float))
                return (Func<T, T, float, T>)(object)new Func<float, float, float, float>(Mathf.Lerp);
            if (typeof(T) == typeof(Vector2))
                return (Func<T, T, float, T>)(object)new Func<Vector2, Vector2, float, Vector2>(Vector2.Lerp);
            throw new ArgumentException("Only float and Vector2 members can be tweened, not " + typeof(T));
        }

        /// <summary>
        /// The chain of fields/properties from the lambda's parameter (or a captured object) to
        /// the tweened member. Setting writes every struct on the way back into its owner, so
        /// a => a.Position.Y reads Position, changes Y and writes Position back.
        /// </summary>
        private sealed class MemberPath
        {
            private readonly object root;
            private readonly List<MemberInfo> chain = new List<MemberInfo>();

            public MemberPath(LambdaExpression expression, object target)
            {
                Expression e = expression.Body;
                while (e is MemberExpression m)
                {
                    chain.Insert(0, m.Member);
                    e = m.Expression;
                }
                if (chain.Count == 0 || (e != null && e != expression.Parameters[0] && !(e is ConstantExpression)))
                    throw new ArgumentException("Tween expression must be a field or property chain: " + expression);
                root = e == expression.Parameters[0] ? target : (e as ConstantExpression)?.Value;
            }

            public object Get()
            {
                object value = root;
                foreach (MemberInfo member in chain)
                {
                    value = GetValue(member, value);
                }
                return value;
            }

            public void Set(object value)
            {
                var owners = new object[chain.Count];
                owners[0] = root;
                for (int i = 1; i < chain.Count; i++)
                {
                    owners[i] = GetValue(chain[i - 1], owners[i - 1]);
                }
                for (int i = chain.Count - 1; i >= 0; i--)
                {
                    SetValue(chain[i], owners[i], value);
                    // A boxed struct was changed as a copy: it goes back into its own owner.
                    if (owners[i] == null || !owners[i].GetType().IsValueType)
                        break;
                    value = owners[i];
                }
            }

            private static object GetValue(MemberInfo member, object owner)
            {
                return member is FieldInfo f ? f.GetValue(owner) : ((PropertyInfo)member).GetValue(owner);
            }

            private static void SetValue(MemberInfo member, object owner, object value)
            {
                if (member is FieldInfo f)
                    f.SetValue(owner, value);
                else
                    ((PropertyInfo)member).SetValue(owner, value);
            }
        }
    }

    /// <summary>
    /// One running tween. The start value is read when the delay has passed; Repeat and
    /// RepeatForever add legs, AutoReverse makes every other leg run back to the start.
    /// </summary>
    public class Tween
    {
        private readonly float duration;
        private readonly Action capture;
        private readonly Action<float> apply;
        private Func<float, float> easing = t => t;
        private Action onBegin, onEnd, onUpdate;
        private int repeats;
        private float repeatDelay;
        private bool autoReverse, reversed, begun, paused;
        private float elapsed;

        internal bool Done { get; private set; }

        internal Tween(float duration, float delay, Action capture, Action<float> apply)
        {
            this.duration = duration;
            this.capture = capture;
            this.apply = apply;
            elapsed = -delay;
        }

        public Tween Easing(Func<float, float> f) { easing = f; return this; }
        public Tween OnBegin(Action a) { onBegin = a; return this; }
        public Tween OnEnd(Action a) { onEnd = a; return this; }
        public Tween OnUpdate(Action a) { onUpdate = a; return this; }
        public Tween AutoReverse() { autoReverse = true; return this; }

        public Tween Repeat(int count, float repeatDelay = 0)
        {
            repeats = count;
            this.repeatDelay = repeatDelay;
            return this;
        }

        public Tween RepeatForever(float repeatDelay = 0)
        {
            return Repeat(-1, repeatDelay);
        }

        public void Cancel() { Done = true; }
        public void Pause() { paused = true; }
        public void Resume() { paused = false; }

        internal void Update(float milliseconds)
        {
            if (Done || paused)
                return;
            elapsed += milliseconds;
            if (elapsed < 0)
                return;
            if (!begun)
            {
                begun = true;
                capture();
                onBegin?.Invoke();
            }
            float t = duration > 0 ? Math.Min(elapsed / duration, 1) : 1;
            float eased = easing(t);
            apply(reversed ? 1 - eased : eased);
            onUpdate?.Invoke();
            if (t < 1 || Done)
                return;
            if (repeats == 0)
            {
                Done = true;
                onEnd?.Invoke();
                return;
            }
            if (repeats > 0)
                repeats--;
            if (autoReverse)
                reversed = !reversed;
            elapsed = -repeatDelay;
        }
    }

    /// <summary>
    /// A plain float holder for tweening values that no node member carries.
    /// </summary>
    public class TweenableValue
    {
        public float value;

        public TweenableValue() { }

        public TweenableValue(float v) { value = v; }
    }
}
