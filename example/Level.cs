/*
 * Builds the whole scene in code: each object gets its position, boxes, sounds and animator
 * states, and then the game scripts' fields are filled through Set, which finds each field by name
 * with reflection. Guard, Security, Door and Lift each assemble one kind of object from the
 * smaller helpers. Every GameObject joins the engine's object list as it is constructed. So the
 * order of creation here is the order in which the frame loop and Program's listing visit objects.
 */
using System.Linq;
using System.Reflection;
using Prisma.Main;
using UnityEngine;

namespace Prisma.Example
{
    /// <summary>
    /// The scene that Unity would load: every object of the game, and the [SerializeField]
    /// fields set by name, as Unity's scene loading does. Floors stand at y = 1, 4, 7 and 10.
    /// </summary>
    public static class Level
    {
        public static void Build()
        {
            var camera = Make("Main Camera", 0, 0);
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<AudioSource>();
            var menu = Make("Menu", 0, 0);
            menu.AddComponent<Animator>();
            var canvas = Make("Canvas", 0, 0);
            // Idle comes first, so it is the starting state; Credits sends Restart 3 s after it is
            // entered and then holds, so the event goes out once per entry.
            canvas.AddComponent<Animator>().runtimeAnimatorController = States(
                ("Idle", Clip()), ("Credits", Clip(("Restart", 3))));
            var credits = canvas.AddComponent<Credits>();

            var manager = Make("Manager", 0, 0);
            var game = manager.AddComponent<GameMngr>();
            var pad = manager.AddComponent<Pad>();
            manager.AddComponent<AudioSource>();

            var thief = Make("Thief", -3.2f, 1);
            Box(thief, 0.4f, false);
            // A Rigidbody2D that is not kinematic lets the thief ride along when a lift's animator
            // moves a box that the thief's box touches.
            thief.AddComponent<Rigidbody2D>();
            thief.AddComponent<SpriteRenderer>();
            thief.AddComponent<Animator>();
            thief.AddComponent<AudioSource>();
            var player = thief.AddComponent<Player>();
            var sound = Make("Sound", -3.2f, 1);
            sound.transform.SetParent(thief.transform);
            // SetParent keeps the world position, so the ring sits on the thief; x scale 0 leaves
            // its box no width, so it touches nothing until its animator widens it.
            sound.transform.localScale = new Vector3(0, 1, 1);
            Box(sound, 1, true);
            var noise = sound.AddComponent<Animator>();
            // Walk and Run widen the ring linearly to 2 and 4 over 0.3 s. Their Default wrap then
            // returns the animator to Idle, whose curve is flat at 0. So a Run grows the box to 4
            // wide by 0.3 s, and on the next frame it shrinks back to nothing.
            noise.runtimeAnimatorController = States(("Idle", Widen(0, 0.1f, WrapMode.ClampForever)),
                ("Walk", Widen(2, 0.3f, WrapMode.Default)), ("Run", Widen(4, 0.3f, WrapMode.Default)));

            // The arguments are floor, start x and the x of the two points: the first guard starts
            // at (0.5, 1), with points at x 3.8 and -2.
            Guard(1, 0.5f, 3.8f, -2);
            Guard(4, 1, -2.6f, 2.6f);
            Guard(7, 2.5f, 0.8f, 3.8f);
            Make("Puerta", -0.3f, 1, 0.6f);
            Make("Planta", 2, 4, 0.6f);
            Make("Puerta", -0.3f, 4, 0.6f);
            Make("Planta", 0, 7, 0.6f);
            Make("Panel", 3, 1, 0.6f);
            Make("Panel", -2.6f, 4, 0.6f);
            Make("Panel", -2.6f, 7, 0.6f);
            var cameras = new[] { Security(3, 4), Security(4.2f, 7) };
            // doors[0] stands at the first lift on floor 1, and doors[1] and doors[2] stand at the
            // second lift's stops on floors 4 and 7; the Set calls below hand them out in that
            // order.
            var doors = new[] { Door(4.2f, 1), Door(-3.7f, 4), Door(-3.7f, 7) };

            // Up takes the lift from y 1 to 4 over 2 s, so it is at 2.5 after 1 s, and then sends
            // ElevTop; Reset stays at 1 and sends nothing.
            var lift = Lift(4.2f, 1, ("Up", Rise(1, 4)), ("Reset", Rise(1, 1)));
            Set(lift.AddComponent<Elevator>(), "door", doors[0], "mng", manager);
            var lift2 = Lift(-3.7f, 4, ("Up1", Rise(4, 7)), ("Up2", Rise(7, 10)), ("Reset", Rise(4, 4)));
            Set(lift2.AddComponent<Elevator2>(), "door", new[] { doors[1], doors[2] }, "mng", manager);
            var prisma = Make("Prisma", -1.5f, 10, 0.4f);

            var panel = Make("Pad", 0, -3);
            // It starts inactive, so it gets no messages or animation, and the listing marks it
            // inactive.
            panel.SetActive(false);
            var wave = Make("Wave", 0, -3);
            wave.AddComponent<Renderer>();
            var hwave = Make("Player wave", 0, -4);
            hwave.AddComponent<Renderer>();

            // The names must match the scripts' field names exactly, and each value must suit its
            // field's type, because Set writes them by reflection.
            Set(game, "player", thief, "cam", camera, "mainmenu", menu, "walksp", 1,
                "ambient", Sounds("floor 1 music", "floor 2 music", "floor 3 music", "victory music"),
                "elevator", new[] { lift, lift2 });
            Set(pad, "door", doors, "pad", panel, "wave", wave, "hwave", hwave,
                "clips", Sounds("fail", "success", "panel open 1", "panel open 2", "panel open 3"),
                "waves", new[] { "sine", "square", "saw" }.Select(n => new Texture { name = n }).ToArray());
            // Escape sends its five events a second apart, from Prismarob at 0 s to Credits at 4
            // s, and then holds, so each event goes out once.
            Set(player, "movspeed", 0.5f, "sanim", noise, "fx", Sounds("death"), "mngr", manager,
                "cameras", cameras, "playeranim", States(("Idle", Clip())),
                "winanim", States(("Escape", Clip(("Prismarob", 0), ("WindowBr", 1), ("StopMusic", 2), ("Victory", 3), ("Credits", 4)))),
                "prisma", prisma, "victory", Sounds("prism taken", "window broken"),
                "canvasc", canvas.GetComponent<Animator>());
            Set(credits, "player", thief);
        }

        static GameObject Make(string name, float x, float y)
        {
            var made = new GameObject(name);
            made.transform.position = new Vector2(x, y);
            return made;
        }

        /// <summary>A trigger box of that width, one high.</summary>
        static GameObject Make(string name, float x, float y, float width)
        {
            var made = Make(name, x, y);
            Box(made, width, true);
            return made;
        }

        static void Box(GameObject owner, float width, bool trigger)
        {
            var box = owner.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, 1);
            box.isTrigger = trigger;
        }

        /// <summary>Sets fields by name, given as name, value, name, value...</summary>
        static void Set(Component script, params object[] fields)
        {
            // Each value follows its name, so the list needs an even length. A name the type lacks
            // makes GetField return null, and then the call throws. Private fields declared on a
            // base class are not found with these flags.
            for (int i = 0; i < fields.Length; i += 2)
            {
                script.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .SetValue(script, fields[i + 1]);
            }
        }

        static AudioClip[] Sounds(params string[] names) => names.Select(n => new AudioClip { name = n }).ToArray();

        static RuntimeAnimatorController States(params (string, AnimationClip)[] states) => new RuntimeAnimatorController(states);

        /// <summary>A clip that sends its events and holds at its end.</summary>
        static AnimationClip Clip(params (string name, float time)[] events)
        {
            // Holding at the end means each event is sent once per entry; a Default clip instead
            // returns to the first state when it ends.
            var clip = new AnimationClip { wrapMode = WrapMode.ClampForever };
            foreach (var (name, time) in events)
            {
                clip.AddEvent(new AnimationEvent { functionName = name, time = time });
            }
            return clip;
        }

        /// <summary>The noise ring: its width grows to that much over the clip.</summary>
        static AnimationClip Widen(float width, float seconds, WrapMode mode)
        {
            var clip = new AnimationClip { wrapMode = mode };
            clip.SetCurve("", typeof(Transform), "localScale.x", AnimationCurve.Linear(0, 0, seconds, width));
            return clip;
        }

        /// <summary>A lift's ride of 2 s that sends ElevTop at its end, or its return home.</summary>
        static AnimationClip Rise(float from, float to)
        {
            // Equal ends make the ride home: it has no ElevTop event and a flat curve that still
            // lasts 2 s.
            var clip = from == to ? Clip() : Clip(("ElevTop", 2));
            clip.SetCurve("", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0, from, 2, to));
            return clip;
        }

        static void Guard(float floor, float start, float a, float b)
        {
            var guard = Make("Guard", start, floor);
            guard.tag = "Enemy";
            Box(guard, 0.4f, false);
            guard.AddComponent<SpriteRenderer>();
            guard.AddComponent<AudioSource>();
            var warn = Clip(("EndWarn", 1));
            // With Default wrap the animator goes back to Idle after EndWarn at 1 s, so a later
            // Warn trigger enters the state afresh.
            warn.wrapMode = WrapMode.Default;
            guard.AddComponent<Animator>().runtimeAnimatorController = States(("Idle", Clip()), ("Warn", warn));
            Set(guard.AddComponent<GuardiaSc>(), "pointA", Make("Point A", a, floor).transform,
                "pointB", Make("Point B", b, floor).transform, "IPos", Make("Guard start", start, floor).transform,
                "fx", Sounds("guard warned", "guard chasing"));
        }

        static GameObject Security(float x, float floor)
        {
            var security = Make("Camera", x, floor, 0.4f);
            var hum = security.AddComponent<AudioSource>();
            hum.clip = new AudioClip { name = "camera hum" };
            Set(security.AddComponent<CameraSc>(), "clips", new[] { hum.clip }.Concat(Sounds("alarm", "alarm start")).ToArray());
            // Hum is zero seconds long. On its first frame the event at 0 s comes after the
            // starting -1 and so is sent, and then the clip holds. So Sound goes out once per
            // entry.
            security.AddComponent<Animator>().runtimeAnimatorController = States(("Hum", Clip(("Sound", 0))));
            return security;
        }

        static GameObject Door(float x, float floor)
        {
            var door = Make("Door", x, floor);
            door.AddComponent<Animator>();
            door.AddComponent<AudioSource>().clip = new AudioClip { name = "door" };
            return door;
        }

        static GameObject Lift(float x, float floor, params (string, AnimationClip)[] rides)
        {
            var lift = Make("Elevator", x, floor, 1);
            lift.AddComponent<AudioSource>().clip = new AudioClip { name = "lift" };
            lift.AddComponent<Animator>().runtimeAnimatorController = States(new[] { ("Idle", Clip()) }.Concat(rides).ToArray());
            return lift;
        }
    }
}
