// A plain stand-in for the Unity engine, so that the game's scripts build and run here:
// the loop that Unity runs each frame, coroutines and the messages it sends by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Engine
    {
        const float frame = 1f / 60;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(IEnumerator routine, float resume)> routines = new List<(IEnumerator, float)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static int frames;

        public static IReadOnlyList<GameObject> Objects => objects;

        /// <summary>
        /// Empties the scene, sets time to 0 and every static field of the loaded MonoBehaviour
        /// types back to its default, as Unity's reload of scripts does when play starts.
        /// </summary>
        public static void Clear()
        {
            objects.Clear();
            routines.Clear();
            touching.Clear();
            frames = 0;
            Time.time = Time.deltaTime = 0;
            Input.held.Clear();
            Input.before.Clear();
            var scripts = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"))
                .SelectMany(a => a.GetTypes()).Where(t => t.IsSubclassOf(typeof(MonoBehaviour)));
            foreach (var field in scripts.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
            {
                if (!field.IsLiteral && !field.IsInitOnly)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
        }

        /// <summary>One frame of 1/60 s with exactly these keys held.</summary>
        public static void Step(params KeyCode[] held)
        {
            frames++;
            Time.deltaTime = frame;
            Time.time = frames * frame;
            Input.before = Input.held;
            Input.held = new HashSet<KeyCode>(held);
            foreach (var script in Scripts().Where(s => !s.started))
            {
                script.started = true;
                Call(script, "Start");
            }
            Physics();
            foreach (var script in Scripts())
            {
                Call(script, "Update");
            }
            foreach (var entry in routines.ToList())
            {
                if (Time.time >= entry.resume - 0.0001f)
                {
                    routines.Remove(entry);
                    Run(entry.routine);
                }
            }
            foreach (var animator in objects.Where(o => o.activeSelf).SelectMany(o => o.GetComponents<Animator>()).Where(a => a.enabled).ToList())
            {
                animator.Animate();
            }
            foreach (var type in new[] { EventType.Layout, EventType.Repaint })
            {
                Event.current = new Event { type = type };
                foreach (var script in Scripts())
                {
                    Call(script, "OnGUI");
                }
            }
        }

        internal static void StartCoroutine(IEnumerator routine) => Run(routine);

        static void Run(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // Unity ties a coroutine to its MonoBehaviour and stops it when the object is
                // deactivated, but here it runs on regardless. A yield other than WaitForSeconds,
                // such as null, resumes once Time.time reaches the current time. For a routine
                // started in Update, that is the same frame rather than the next one as in Unity.
                routines.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
            }
        }

        static List<MonoBehaviour> Scripts() =>
            objects.Where(o => o.activeSelf).SelectMany(o => o.GetComponents<MonoBehaviour>()).Where(s => s.enabled).ToList();

        /// <summary>Calls the method of that name on every enabled script of an active object.</summary>
        internal static void Send(GameObject target, string message, params object[] args)
        {
            if (target.activeSelf)
            {
                foreach (var script in target.GetComponents<MonoBehaviour>().Where(s => s.enabled))
                {
                    Call(script, message, args);
                }
            }
        }

        static void Call(MonoBehaviour script, string message, params object[] args)
        {
            var method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(script, args);
            }
            catch (TargetInvocationException e)
            {
                // Here an exception from a script method leaves Step and ends the run, whereas
                // Unity logs it and carries on with the frame.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>
        /// Pairs of live boxes that begin to overlap get the enter message, both of them, and
        /// trigger pairs that part get the exit message; a pair that loses a box is dropped.
        /// </summary>
        static void Physics()
        {
            var boxes = objects.SelectMany(o => o.GetComponents<Collider2D>()).Where(c => c.live).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    if (boxes[i].IsTouching(boxes[j]))
                    {
                        now.Add((boxes[i], boxes[j]));
                    }
                }
            }
            var parted = touching.Where(p => !now.Contains(p) && p.Item1.live && p.Item2.live).ToList();
            var met = now.Where(p => !touching.Contains(p)).ToList();
            touching = now;
            foreach (var (a, b) in parted.Where(p => p.Item1.isTrigger || p.Item2.isTrigger))
            {
                Send(a.gameObject, "OnTriggerExit2D", b);
                Send(b.gameObject, "OnTriggerExit2D", a);
            }
            // Unity sends these only when at least one of the pair has a Rigidbody2D, and it also
            // sends stay messages and OnCollisionExit2D. Here any two live boxes qualify, and only
            // enter messages and trigger exits are sent.
            foreach (var (a, b) in met)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a.gameObject, "OnTriggerEnter2D", b);
                    Send(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    Send(a.gameObject, "OnCollisionEnter2D", new Collision2D(b.gameObject));
                    Send(b.gameObject, "OnCollisionEnter2D", new Collision2D(a.gameObject));
                }
            }
        }
    }
}
