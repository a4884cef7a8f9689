/*
 * Plays the game headlessly through a stepped engine to check its jobs: walking and hiding, the
 * guard's patrol and chase, the cameras, the wave panel, the lifts, and the escape. Each test
 * first clears the engine and builds the level fresh. It then drives frames with Hold and Press
 * and reads back positions, animator flags, audio clips and script getters. The game keeps static
 * state such as GameMngr.rush and Pad.padact, and every test resets the one Engine, so parallel
 * test runs are turned off.
 */
using System;
using System.Linq;
using Prisma.Example;
using Prisma.Main;
using UnityEngine;
using Xunit;
using static UnityEngine.KeyCode;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Prisma.Tests
{
    /// <summary>The jobs of the game, played with keys on the scene that Level builds.</summary>
    public class JobTests
    {
        /// <summary>
        /// Runs before every test, so each one starts from a freshly built scene with nothing
        /// carried over from an earlier test.
        /// </summary>
        public JobTests()
        {
            Engine.Clear();
            Level.Build();
        }

        /// <summary>
        /// Counts 60 engine steps per second with the keys held on every step, so 2.7 seconds gives
        /// 162 steps.
        /// </summary>
        static void Hold(float seconds, params KeyCode[] keys)
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++)
            {
                Engine.Step(keys);
            }
        }

        /// <summary>
        /// The empty second step releases the keys, so a key counts as one press rather than a held
        /// key.
        /// </summary>
        static void Press(params KeyCode[] keys)
        {
            Engine.Step(keys);
            Engine.Step();
        }

        /// <summary>
        /// Takes the nth object with exactly this name; ElementAt throws when fewer objects share
        /// the name.
        /// </summary>
        static GameObject Find(string name, int nth = 0) => Engine.Objects.Where(o => o.name == name).ElementAt(nth);

        static T Get<T>(string name, int nth = 0) => Find(name, nth).GetComponent<T>();

        static Transform Thief => Find("Thief").transform;

        /// <summary>Tunes the player's wave to the target wave with the panel's keys.</summary>
        static void Solve()
        {
            // Needs the panel to be open already, as every caller presses E first. Each of the
            // three wave values is counted up in a ring from 1 to 5, so the number of presses is
            // the forward distance mod 5.
            var target = Get<Renderer>("Wave").material;
            var wave = Get<Renderer>("Player wave").material;
            Vector2 scale = wave.GetTextureScale("_MainTex"), goal = target.GetTextureScale("_MainTex");
            // For example, a player scale x of 4 and a target of 2 give (2 - 4 + 5) % 5 = 3
            // presses of RightArrow: 4, 5, 1, 2.
            for (int i = 0; i < (goal.x - scale.x + 5) % 5; i++) Press(RightArrow);
            for (int i = 0; i < (goal.y - scale.y + 5) % 5; i++) Press(UpArrow);
            int speed = (target.GetInt("_ScrollXSpeed") - wave.GetInt("_ScrollXSpeed") + 5) % 5;
            for (int i = 0; i < speed; i++) Press(D);
        }

        [Fact]
        public void Start_NothingMovesBeforeE_ThenFloorOneBegins()
        {
            // Before E is pressed, a second of frames leaves the guard at its start of 0.5 and the
            // camera at floor height 0.
            Hold(1);
            Assert.Equal(0.5f, Find("Guard").transform.position.x);
            Assert.Equal(0, Find("Main Camera").transform.position.y);

            Press(E);
            Hold(1);
            Assert.True(Get<Animator>("Menu").GetBool("Ready"));
            Assert.Equal(1, Get<GameMngr>("Manager").RLevel());
            var music = Get<AudioSource>("Main Camera");
            Assert.Equal("floor 1 music", music.clip.name);
            Assert.True(music.isPlaying);
            Assert.InRange(Find("Main Camera").transform.position.y, 1, 2.25f);
        }

        /// <summary>
        /// The thief starts at x = -3.2, so after the first second its x plus 3.2 is the distance
        /// walked.
        /// </summary>
        [Fact]
        public void WalkAndRun_RunIsTwiceTheStep_FacingTheWay_WithinTheFloor()
        {
            Hold(1, RightArrow);
            float walked = Thief.position.x + 3.2f;
            Assert.InRange(walked, 0.9f, 1.1f);
            Assert.True(Get<Animator>("Sound").GetBool("Walk"));
            Assert.False(Get<SpriteRenderer>("Thief").flipX);

            float from = Thief.position.x;
            Hold(1, W, RightArrow);
            // Holding W with the arrow is expected to cover twice the walked distance, to one
            // decimal place.
            Assert.Equal(2 * walked, Thief.position.x - from, 1);
            Assert.True(Get<Animator>("Sound").GetBool("Run"));

            Press(LeftArrow);
            Assert.True(Get<SpriteRenderer>("Thief").flipX);
            // Placed near the right edge of the floor, the thief stops at x = 4.5 however long the
            // arrow is held.
            Thief.position = new Vector2(4.3f, 10);
            Hold(1, RightArrow);
            Assert.Equal(4.5f, Thief.position.x);
        }

        [Fact]
        public void Hide_AtADoorHidesAndShows_AwayFromOneDoesNothing()
        {
            var sprite = Get<SpriteRenderer>("Thief");
            var box = Get<Collider2D>("Thief");
            // The first E starts the game. The second is pressed away from any door, so it must
            // leave the thief unchanged.
            Press(E);
            Press(E);
            Assert.Equal(1, sprite.color.r);
            Assert.True(box.enabled);

            // About 2.7 seconds of walking right from -3.2 brings the thief to a door.
            Hold(2.7f, RightArrow);
            Press(E);
            Assert.Equal(0.5f, sprite.color.r);
            Assert.False(box.enabled);
            Assert.Equal(-6, sprite.sortingOrder);
            // While hidden, the arrow keys must not move the thief.
            float x = Thief.position.x;
            Hold(0.5f, LeftArrow);
            Assert.Equal(x, Thief.position.x);

            Press(E);
            Assert.Equal(1, sprite.color.r);
            Assert.True(box.enabled);
            Assert.Equal(0, sprite.sortingOrder);
        }

        [Fact]
        public void Patrol_GuardWalksToOnePoint_TurnsAndWalksToTheOther()
        {
            var guard = Find("Guard").transform;
            var sprite = Get<SpriteRenderer>("Guard");
            // The guard starts at 0.5 and walks right at about one unit a second. flipX is true
            // while it walks right, which is the reverse of the thief.
            Press(E);
            Hold(1);
            Assert.InRange(guard.position.x, 1.4f, 1.6f);
            Assert.True(sprite.flipX);

            Hold(3);
            float x = guard.position.x;
            Hold(1);
            // Four seconds in, the guard has turned and walks left at the same speed.
            Assert.Equal(x - 1, guard.position.x, 1);
            Assert.False(sprite.flipX);

            Hold(4);
            Assert.True(sprite.flipX);
            Assert.InRange(guard.position.x, -2, -1);
        }

        [Fact]
        public void Hearing_StepsWarnTheGuard_ItChasesAtDoubleSpeed_ThenChecksTheHiddenThief()
        {
            var guard = Find("Guard").transform;
            var guardia = Get<GuardiaSc>("Guard");
            Press(E);
            // The thief stands at the door in silence for 3.2 seconds and the guard must not be
            // warned. Only the next steps raise the warning.
            Hold(2.7f, RightArrow);
            Hold(3.2f);
            Assert.False(guardia.RWarn());
            Hold(0.3f, RightArrow);
            Assert.True(guardia.RWarn());
            Assert.True(Get<Animator>("Guard").GetBool("Warn"));

            // Hiding makes the guard chase, covering 0.5 units in 0.25 seconds, which is double
            // its patrol speed of one unit a second.
            Press(E);
            Hold(1);
            Assert.True(guardia.REndWarn());
            float x = guard.position.x;
            Hold(0.25f);
            Assert.Equal(x - 0.5f, guard.position.x, 1);

            Hold(0.5f);
            // After checking the hidden thief, the guard drops the warning. It goes back to
            // walking right at patrol speed, and the rush level stays at 1.
            Assert.True(guardia.RCheck());
            Hold(1);
            Assert.False(guardia.REndWarn());
            Assert.Equal(1, GameMngr.rush);
            x = guard.position.x;
            Hold(0.5f);
            Assert.Equal(x + 0.5f, guard.position.x, 1);
        }

        [Fact]
        public void Caught_GuardKillsTheThief_ThenERestartsACalmFloorOne()
        {
            Press(E);
            // Walking right for six seconds without hiding runs the thief into the guard.
            Hold(6, RightArrow);
            Assert.True(Get<Animator>("Thief").GetBool("Dead"));
            Assert.Equal("death", Get<AudioSource>("Thief").clip.name);
            Assert.True(Get<Animator>("Guard").GetBool("Attack"));

            // E on the death screen rebuilds floor one. The thief is back at (-3.2, 1), the guard
            // at 0.5, and both elevators are reset.
            Press(E);
            Hold(0.3f);
            Assert.Equal(1, Get<GameMngr>("Manager").RLevel());
            Assert.Equal(new Vector2(-3.2f, 1), (Vector2)Thief.position);
            Assert.Equal(0.5f, Find("Guard").transform.position.x);
            Assert.True(Get<Animator>("Elevator").GetBool("Reset"));
            Assert.True(Get<Animator>("Elevator", 1).GetBool("Reset"));

            // Five seconds later no guard carries a warning over from the death, and the guard
            // patrols at normal speed.
            Hold(5);
            Assert.Equal(1, GameMngr.rush);
            Assert.All(Engine.Objects.Select(o => o.GetComponent<GuardiaSc>()).Where(g => g != null), g => Assert.False(g.REndWarn()));
            float x = Find("Guard").transform.position.x;
            Hold(0.5f);
            Assert.Equal(x + 0.5f, Find("Guard").transform.position.x, 1);
        }

        [Fact]
        public void Cameras_EntryStartsBothAlarmsForFiveSeconds_ASecondEntryStartsNothing()
        {
            var cameras = Engine.Objects.Select(o => o.GetComponent<CameraSc>()).Where(c => c != null).ToArray();
            Press(E);
            // Puts the thief on the second floor next to the cameras, so walking left enters their
            // view and both alarms start together, raising the rush to 2.
            Thief.position = new Vector2(3.9f, 4);
            Hold(0.6f, LeftArrow);
            Assert.All(cameras, c => Assert.True(c.RAlarm()));
            Assert.Equal(2, GameMngr.rush);

            // Leaving and re-entering within the alarm keeps the alarm clip playing. It must not
            // restart the timer.
            Hold(0.6f, RightArrow);
            Hold(0.6f, LeftArrow);
            Assert.Equal("alarm", Get<AudioSource>("Camera").clip.name);
            // 0.6 + 0.6 + 3.9 = 5.1 seconds after the entry, both alarms have ended and the rush
            // has dropped back to 1.
            Hold(3.9f);
            Assert.All(cameras, c => Assert.False(c.RAlarm()));
            Assert.Equal(1, GameMngr.rush);
            Assert.Equal("camera hum", Get<AudioSource>("Camera").clip.name);
        }

        [Fact]
        public void Panel_TunesThePlayersWaveWithin1To5_AMatchOpensTheFloorsDoor_AMismatchFails()
        {
            var target = Get<Renderer>("Wave").material;
            var wave = Get<Renderer>("Player wave").material;
            var sound = Get<AudioSource>("Manager");
            var doors = Engine.Objects.Where(o => o.name == "Door").Select(o => o.GetComponent<Animator>()).ToArray();
            Press(E);
            // The panel is on the third floor at x = -2.7. While it is open, arrow keys tune the
            // wave instead of moving the thief.
            Thief.position = new Vector2(-2.7f, 7);
            Press(E);
            Assert.True(Pad.padact);
            Hold(0.5f, LeftArrow);
            Assert.Equal(-2.7f, Thief.position.x);
            Assert.True(sound.isPlaying);
            float x = wave.GetTextureScale("_MainTex").x;
            // Five presses of RightArrow step scale x through the full ring back to where it
            // started. DownArrow and S are checked only to visit all five values, in whatever
            // order.
            Assert.Equal(Enumerable.Range(0, 5).Select(i => (x + i) % 5 + 1), Enumerable.Range(0, 5).Select(_ => { Press(RightArrow); return wave.GetTextureScale("_MainTex").x; }));
            Assert.Equal(new float[] { 1, 2, 3, 4, 5 }, Enumerable.Range(0, 5).Select(_ => { Press(DownArrow); return wave.GetTextureScale("_MainTex").y; }).OrderBy(v => v));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Enumerable.Range(0, 5).Select(_ => { Press(S); return wave.GetInt("_ScrollXSpeed"); }).OrderBy(v => v));
            // After the full cycles, the wave is back to its start. If its speed already matches
            // the target, one press of D breaks the match so that the next submit must fail.
            if (wave.GetInt("_ScrollXSpeed") == target.GetInt("_ScrollXSpeed")) Press(D);

            Press(E);
            Assert.False(Pad.padact);
            Assert.Equal("fail", sound.clip.name);
            Assert.False(doors[0].GetBool("Open"));

            // Reopens the panel, solves it, and submits. On this floor that opens the first door
            // but not the roof.
            Press(E);
            Solve();
            Press(E);
            Assert.Equal("success", sound.clip.name);
            Assert.True(doors[0].GetBool("Open"));
            Assert.False(Get<Pad>("Manager").RRoof());

            // Moves the manager up two levels, so the same solve opens the third door and the
            // roof.
            Get<GameMngr>("Manager").LevelUp();
            Get<GameMngr>("Manager").LevelUp();
            Press(E);
            Solve();
            Press(E);
            Assert.True(doors[2].GetBool("Open3"));
            Assert.True(Get<Pad>("Manager").RRoof());
        }

        [Fact]
        public void Lifts_CarryTheThiefUpAFloor_TheLastOnlyOnceFloorThreesPanelIsSolved()
        {
            var music = Get<AudioSource>("Main Camera");
            var game = Get<GameMngr>("Manager");
            Press(E);
            // Walking into the first lift closes its door. After 2.6 seconds of riding, the thief
            // stands at y = 4 on level 2 with that floor's music.
            Thief.position = new Vector2(3.2f, 1);
            Hold(0.5f, RightArrow);
            Assert.True(Find("Door").GetComponent<Animator>().GetBool("Close"));
            Hold(2.6f);
            Assert.Equal(4, Thief.position.y, 2);
            Assert.Equal(2, game.RLevel());
            Assert.Equal("floor 2 music", music.clip.name);

            Thief.position = new Vector2(-3, 4);
            Hold(0.5f, LeftArrow);
            Hold(2.6f);
            Assert.Equal(7, Thief.position.y, 2);
            Assert.Equal(3, game.RLevel());

            // Without the floor three panel solved, the last lift does not carry the thief up.
            Hold(0.8f, RightArrow);
            Hold(0.8f, LeftArrow);
            Hold(2.6f);
            Assert.Equal(7, Thief.position.y, 2);

            Hold(0.8f, RightArrow);
            Press(E);
            // Solving the panel unlocks the last lift, which lifts the thief to y = 10 and level
            // 4.
            Solve();
            Press(E);
            Hold(0.8f, LeftArrow);
            Hold(2.6f);
            Assert.Equal(10, Thief.position.y, 2);
            Assert.Equal(4, game.RLevel());
        }

        [Fact]
        public void Victory_PassingThePrismPlaysTheEscape_StopsTheGame_AndTheCreditsEndInRestart()
        {
            var sound = Get<AudioSource>("Thief");
            var guard = Find("Guard").transform;
            Press(E);
            Thief.position = new Vector2(-3, 10);
            // Walking past the prism takes it: the prism object is deactivated and its clip plays.
            Hold(2.5f, RightArrow);
            Assert.False(Find("Prisma").activeSelf);
            Assert.Equal("prism taken", sound.clip.name);

            // After the window breaks, both the thief and the guard are frozen in place.
            float x = Thief.position.x, guardX = guard.position.x;
            Hold(1, RightArrow);
            Assert.Equal(x, Thief.position.x);
            Assert.Equal(guardX, guard.position.x);
            Assert.Equal("window broken", sound.clip.name);
            // The victory music, the credits, and finally the thief's Dead flag follow at about
            // two, three and six seconds.
            Hold(2);
            Assert.Equal("victory music", Get<AudioSource>("Main Camera").clip.name);
            Hold(1);
            Assert.True(Get<Animator>("Canvas").GetBool("Credits"));
            Assert.False(Get<Animator>("Thief").GetBool("Dead"));
            Hold(3);
            Assert.True(Get<Animator>("Thief").GetBool("Dead"));
        }
    }
}
