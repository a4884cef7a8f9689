// A plain stand-in for the Unity engine, so that the game's scripts build and run here:
// an Animator that plays named states, each one clip with events and straight-line curves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        ClampForever = 8,
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
    }

    public class AnimationCurve
    {
        float timeStart, valueStart, timeEnd, valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };

        internal float end => timeEnd;

        internal float Evaluate(float time) =>
            time <= timeStart ? valueStart : time >= timeEnd ? valueEnd :
            valueStart + (valueEnd - valueStart) * (time - timeStart) / (timeEnd - timeStart);
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        internal readonly List<(string property, AnimationCurve curve)> curves = new List<(string, AnimationCurve)>();

        public WrapMode wrapMode { get; set; }

        internal float length => events.Select(e => e.time).Concat(curves.Select(c => c.curve.end)).DefaultIfEmpty(0).Max();

        public void AddEvent(AnimationEvent evt) => events.Add(evt);

        /// <summary>Drives "localPosition.y" or "localScale.x" of the animated object's Transform.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) => curves.Add((propertyName, curve));
    }

    /// <summary>Named states, each one clip; the first is the default state.</summary>
    public class RuntimeAnimatorController : Object
    {
        internal readonly (string name, AnimationClip clip)[] states;

        public RuntimeAnimatorController(params (string name, AnimationClip clip)[] states) => this.states = states;
    }

    public class Animator : Behaviour
    {
        readonly SortedDictionary<string, bool> parameters = new SortedDictionary<string, bool>();
        RuntimeAnimatorController controller;
        (string name, AnimationClip clip) state;
        float played;
        bool held;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                controller = value;
                // Assigning a controller enters its first state at once; here a null controller
                // throws, whereas Unity accepts null.
                Enter(value.states[0]);
            }
        }

        public void SetBool(string name, bool value) => parameters[name] = value;

        public bool GetBool(string name) => parameters.TryGetValue(name, out var value) && value;

        /// <summary>Sets the trigger and enters the state of that name, unless it is the current one.</summary>
        public void SetTrigger(string name)
        {
            // Here the trigger jumps straight to the state of the same name, and the parameter
            // stays true. In Unity a trigger only sets a parameter, which the controller's
            // transitions consume and reset.
            parameters[name] = true;
            var next = controller?.states.FirstOrDefault(s => s.name == name) ?? default;
            if (next.name != null && next.name != state.name)
            {
                Enter(next);
            }
        }

        void Enter((string name, AnimationClip clip) next)
        {
            state = next;
            played = -1;
            held = false;
        }

        /// <summary>One frame of the clip: its events up to now, then its curves.</summary>
        internal void Animate()
        {
            var clip = state.clip;
            if (clip == null || held)
            {
                return;
            }
            float now = Math.Min(Math.Max(played, 0) + Time.deltaTime, clip.length);
            foreach (var evt in clip.events.Where(e => e.time > played && e.time <= now).ToList())
            {
                Engine.Send(gameObject, evt.functionName);
            }
            played = now;
            foreach (var (property, curve) in clip.curves)
            {
                Apply(property, curve.Evaluate(now));
            }
            if (now >= clip.length && state.clip == clip)
            {
                if (clip.wrapMode == WrapMode.ClampForever)
                {
                    held = true;
                }
                else
                {
                    Enter(controller.states[0]);
                }
            }
        }

        /// <summary>A body whose box overlaps the lifted object rides with it.</summary>
        void Apply(string property, float value)
        {
            var scale = transform.localScale;
            if (property == "localScale.x")
            {
                transform.localScale = new Vector3(value, scale.y, scale.z);
                return;
            }
            var step = new Vector3(0, value - transform.localPosition.y, 0);
            var lift = GetComponent<Collider2D>();
            // Unity's Animator moves only its own object. This stub also moves, by the same step,
            // every non-kinematic body whose box touches the animated object's collider.
            foreach (var body in Engine.objects.Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null && !b.isKinematic).ToList())
            {
                var box = body.GetComponent<Collider2D>();
                if (lift != null && box != null && box.live && box.IsTouching(lift))
                {
                    body.transform.Translate(step);
                }
            }
            transform.Translate(step);
        }

        public override string ToString() =>
            $"animator {state.name ?? "-"} [{string.Join(", ", parameters.Where(p => p.Value).Select(p => p.Key))}]";
    }
}
