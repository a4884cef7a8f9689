/*
 * Runs the main loop of the game. It turns keyboard input into static events that other components
 * subscribe to, eases the camera toward the player and toward the current level's height and
 * depth, and walks each guard between its targets. Start finds every object tagged Enemy, sizes
 * the per-guard arrays to match, and calls LevelUp to enter level 1. Each frame, Update reads each
 * guard's GuardiaSc flags, picks a target and speed, and moves and flips the guard; once a guard
 * attacks, pressing E starts Restore, which rebuilds level 1.
 */
using Prisma.Main;
using System;
using System.Collections;
using UnityEngine;

namespace Prisma
{
    public class GameMngr : MonoBehaviour
    {
        /// <summary>
        /// Shared signature for every input event below; handlers get no arguments, so a subscriber
        /// only learns which event fired.
        /// </summary>
        public delegate void OnClick();

        /// <summary>
        /// The events are static, so handlers added by other components stay attached across
        /// instances until they are removed; each event is raised only when it has a subscriber.
        /// </summary>
        public static event OnClick onRight;

        public static event OnClick onLeft;

        public static event OnClick onUp;

        public static event OnClick onDown;

        public static event OnClick onD;

        public static event OnClick onS;

        public static event OnClick onRunOn;

        public static event OnClick onRunOff;

        public static event OnClick onHid;

        public static event OnClick onNextLvl;

        public static event OnClick onPad;


        [SerializeField] private GameObject player; //Giocatore
        [SerializeField] private GameObject door; //Porta
        [SerializeField] private GameObject cam; //Telecamera

        /// <summary>
        /// Filled in Start from every object tagged Enemy; all the per-guard arrays below use its
        /// index and length.
        /// </summary>
        GameObject[] guardias; //Multipli GameObject (Nemici)
        [SerializeField] private GameObject[] security; //Multipli GameObject (Telecamere + Porta)
        [SerializeField] private GameObject mainmenu;
        //Target + variabili per calcolare la vicinanza
        private Transform[] target;
        /// <summary>
        /// Per-guard x position rounded to two decimals, refreshed each frame in Update.
        /// </summary>
        float[] xpos;

        private Animator[] ganim;
        private SpriteRenderer[] gsprite;
        private bool[] warn;
        private bool[] endwarn;
        /// <summary>
        /// Speed multiplier shared with GuardiaSc: 1 while patrolling, and 2 while chasing the
        /// player or while the alarm is on. It is one static for all guards, so the last guard
        /// processed in a frame sets the value that GuardiaSc sees.
        /// </summary>
        public static int rush;
        /// <summary>
        /// Facing chosen for the current guard; when a guard is checking or sits exactly on its
        /// target's x, this keeps the value left by the previous guard or frame.
        /// </summary>
        int sign;
        private bool[] checking;
        private bool[] attack;
        //camSmoothX
        private float camVel;

        //camSmoothYZ

        private Vector2 camVel2;
        /// <summary>
        /// Camera x target; it changes only while the player is more than 1 unit away, so the
        /// camera holds still inside that band.
        /// </summary>
        private float camX;
        /// <summary>
        /// Height (x) and depth (y) the camera eases toward; set per level in LevelUp.
        /// </summary>
        private Vector2 camYZ;
        /// <summary>
        /// Last smoothed height and depth, written to the camera each frame.
        /// </summary>
        private Vector2 camYZN;

        private bool lvup;
        private int level;
        private bool ready;
        private bool start;
        [SerializeField] private AudioClip[] ambient;
        private AudioSource camsource;
        //gestione guardie
        [SerializeField] private int walksp = 1;
        //allarme
        private bool alarm;
        //restore
        private bool restore;
        [SerializeField] private GameObject[] elevator;
        [SerializeField] private GameObject[] guardPos;

        /// <summary>
        /// Guards walk only while this is true; Start and Restore set it to true.
        /// </summary>
        public static bool playeract;

        /// <summary>
        /// Level starts at 0 so that the LevelUp call at the end moves it to 1; the arrays must
        /// exist before Update indexes them by guard.
        /// </summary>
        void Start()
        {

            restore = false;
            ready = start = false;
            alarm = false;
            playeract = true;
            rush = 1;
            level = 0;
            //camera init
            lvup = false;
            // Only objects that are active and tagged Enemy at this point are found, so the guard
            // count is fixed from here on.
            guardias = GameObject.FindGameObjectsWithTag("Enemy");
            camsource = cam.GetComponent<AudioSource>();
            xpos = new float[guardias.Length];
            ganim = new Animator[guardias.Length];
            gsprite = new SpriteRenderer[guardias.Length];
            warn = new bool[guardias.Length];
            endwarn = new bool[guardias.Length];
            checking = new bool[guardias.Length];
            attack = new bool[guardias.Length];
            target = new Transform[guardias.Length];
            LevelUp();

        }

        /// <summary>
        /// Resets the pad, increments level, and then sets the camera height and depth for that
        /// level. Levels 1 to 3 switch to ambient clips 0 to 2, level 4 only stops the music, and
        /// any level above 4 changes nothing but the counter.
        /// </summary>
        public void LevelUp()
        {
            // Needs a Pad component on this same object.
            GetComponent<Pad>().PadReset();
            level++;
            switch (level)
            {

                case 1:
                    camYZ = new Vector2(2.25f, -3.2f);
                    camsource.Stop();
                    camsource.clip = ambient[0];
                    camsource.Play();
                    break;

                case 2:
                    camYZ = new Vector2(5.35f, -2.5f);
                    camsource.Stop();
                    camsource.clip = ambient[1];
                    camsource.Play();
                    break;

                case 3:
                    camYZ = new Vector2(7.65f, -2.7f);
                    camsource.Stop();
                    camsource.clip = ambient[2];
                    camsource.Play();
                    break;

                case 4:
                    camYZ = new Vector2(11.8f, -4.5f);
                    camsource.Stop();
                    break;

            }
        }

        public void Victory()
        {
            // Uses the fourth ambient clip, so ambient needs at least four entries.
            camsource.clip = ambient[3];
            camsource.Play();
        }

        public int RLevel()
        {
            return level;
        }
        /// <summary>
        /// Input runs in OnGUI, which can run several times a frame. Held arrows repeat while the
        /// pad is closed; with the pad open only presses count, and only in the one Repaint call
        /// of the frame, so one press moves one step.
        /// </summary>
        void OnGUI()
        {

            if (!Pad.padact)
            {

                if (Input.GetKey(KeyCode.LeftArrow) && onLeft != null)
                {

                    onLeft();

                }
                if (Input.GetKey(KeyCode.RightArrow) && onRight != null)
                {

                    onRight();

                }
                if (Input.GetKey(KeyCode.UpArrow) && onUp != null)
                {

                    onUp();

                }
                if (Input.GetKey(KeyCode.DownArrow) && onDown != null)
                {
                
                    onDown();

                }
            }
            else if (Pad.padact && Event.current.type == EventType.Repaint)
            {
                if (Input.GetKeyDown(KeyCode.LeftArrow) && onLeft != null)
                {

                    onLeft();

                }
                if (Input.GetKeyDown(KeyCode.RightArrow) && onRight != null)
                {

                    onRight();

                }
                if (Input.GetKeyDown(KeyCode.UpArrow) && onUp != null)
                {

                    onUp();

                }
                if (Input.GetKeyDown(KeyCode.DownArrow) && onDown != null)
                {

                    onDown();

                }
            }
            // D and S fire only in the Repaint call, so one press raises one event even though
            // GetKeyDown stays true for every OnGUI call of that frame.
            if (Input.GetKeyDown(KeyCode.D) && onD != null && Event.current.type == EventType.Repaint)
            {

                onD();

            }
            if (Input.GetKeyDown(KeyCode.S) && onS != null && Event.current.type == EventType.Repaint)
            {

                onS();

            }
            // W raises run-on at the press and run-off at the release; these have no Repaint
            // check, so they can fire in more than one OnGUI call of the same frame.
            if (Input.GetKeyDown(KeyCode.W) && onRunOn != null)
            {

                onRunOn();

            }
            if (Input.GetKeyUp(KeyCode.W) && onRunOff != null)
            {

                onRunOff();

            }
            // The first E press sets ready and, in the same call, start, because the second test
            // already sees ready as true. The menu's Ready trigger is set only once.
            if(Input.GetKeyDown(KeyCode.E))
            {
                if(!ready)
                {
                    ready = true;
                    mainmenu.GetComponent<Animator>().SetTrigger("Ready");
                }
                if(ready && !start)
                {
                    start = true;
                }
            }            

        }

        public void Alarm()
        {
            // Each call starts its own five-second coroutine. With overlapping calls, an earlier
            // one clears the flag first: calls at 0 s and 3 s leave alarm false from 5 s on.
            StartCoroutine(AlarmTime());
        }

        IEnumerator AlarmTime()
        {

            alarm = true;
            yield return new WaitForSeconds(5);
            alarm = false;

        }

        void Update()
        {
            // Nothing below runs while the player's RGGP returns true.
            if(!player.GetComponent<Player>().RGGP())
            {
                // The camera and guards stay still until E has set both ready and start.
                if (ready && start)
                {
                    //camera movimenti

                    if (Vector2.Distance(new Vector2(player.transform.position.x, 0), new Vector2(cam.transform.position.x, 0)) > 1f)
                    {
                        // One-second smooth time; camVel carries the speed between frames, so it
                        // must persist across calls.
                        camX = Mathf.SmoothDamp(cam.transform.position.x, player.transform.position.x, ref camVel, 1f, Mathf.Infinity, Time.deltaTime);

                    }

                    // Height and depth update only while both are more than 0.01 from their
                    // targets; once either one arrives, camYZN keeps its last value and the other
                    // axis stops as well.
                    if (Vector2.Distance(new Vector2(camYZ.x, 0), new Vector2(cam.transform.position.y, 0)) > 0.01f)
                    {
                        if (Vector2.Distance(new Vector2(camYZ.y, 0), new Vector2(cam.transform.position.z, 0)) > 0.01f)
                        {
                            camYZN = Vector2.SmoothDamp(new Vector2(cam.transform.position.y, cam.transform.position.z), camYZ, ref camVel2, 1f, Mathf.Infinity, Time.deltaTime);
                        }
                    }

                    cam.transform.position = new Vector3(camX, camYZN.x, camYZN.y);

                    // Guards and E actions are frozen for the five seconds that Restore holds this
                    // flag.
                    if (!restore)
                    {

                        for (int i = 0; i < guardias.Length; i++)
                        {
                            // The flags are re-read from each guard every frame; GuardiaSc owns
                            // warn, endwarn, checking and attack.
                            warn[i] = guardias[i].GetComponent<GuardiaSc>().RWarn();
                            endwarn[i] = guardias[i].GetComponent<GuardiaSc>().REndWarn();
                            checking[i] = guardias[i].GetComponent<GuardiaSc>().RCheck();
                            attack[i] = guardias[i].GetComponent<GuardiaSc>().RAttack();

                            //patrol priority
                            xpos[i] = (float)Math.Round(guardias[i].transform.position.x, 2);
                            ganim[i] = guardias[i].GetComponent<Animator>();
                            gsprite[i] = guardias[i].GetComponent<SpriteRenderer>();

                            if (!attack[i])
                            {

                                // In normal patrol the guard heads at base speed for its own
                                // patrol point; after EndWarn it heads for the player at double
                                // speed.
                                if (!endwarn[i])
                                {

                                    rush = 1;
                                    target[i] = guardias[i].GetComponent<GuardiaSc>().Target();

                                }
                                else
                                {

                                    rush = 2;
                                    target[i] = player.transform;

                                }

                                if (alarm)
                                {
                                    // The alarm doubles every guard's speed but does not change
                                    // its target.
                                    rush = 2;
                                }


                                //gestione sprite

                                if (target[i].position.x - guardias[i].transform.position.x < 0f && !guardias[i].GetComponent<GuardiaSc>().RCheck())
                                {
                                    // Target to the left gives sign 1 and no flip, target to the
                                    // right gives sign -1 and flipX. A checking guard keeps its
                                    // facing so Check's own flips are not overwritten.
                                    sign = 1;
                                    gsprite[i].flipX = false;
                                }
                                else if (target[i].position.x - guardias[i].transform.position.x > 0f && !guardias[i].GetComponent<GuardiaSc>().RCheck())
                                {
                                    sign = -1;
                                    gsprite[i].flipX = true;
                                }

                                // Distance is never negative, so the sign alone decides the
                                // branch: sign 1 (target to the left) moves left, sign -1 moves
                                // right.
                                if (!guardias[i].GetComponent<GuardiaSc>().RCheck())
                                {
                                    // With walksp at its default of 1 and rush 2 at 60 frames per
                                    // second, the guard moves 1 × 2 × 1/60 ≈ 0.033 units this
                                    // frame. A warned guard does not move, and neither does any
                                    // guard while playeract is false.
                                    if (sign * Vector2.Distance(new Vector2(guardias[i].transform.position.x, 0), new Vector2(target[i].position.x, 0)) > 0 && !warn[i] && playeract)
                                    {
                                        guardias[i].transform.position = new Vector2(guardias[i].transform.position.x - walksp * rush * Time.deltaTime, guardias[i].transform.position.y);
                                        ganim[i].SetBool("Walking", true);
                                    }
                                    else if (sign * Vector2.Distance(new Vector2(guardias[i].transform.position.x, 0), new Vector2(target[i].position.x, 0)) < 0 && !warn[i] && playeract)
                                    {
                                        guardias[i].transform.position = new Vector2(guardias[i].transform.position.x + walksp * rush * Time.deltaTime, guardias[i].transform.position.y);
                                        ganim[i].SetBool("Walking", true);
                                    }
                                }

                                // Within 0.1 of a patrol point (any target not named Thief), the
                                // guard switches to its other point.
                                if (Vector2.Distance(new Vector2(guardias[i].transform.position.x, 0), new Vector2(target[i].position.x, 0)) < 0.1f && target[i].gameObject.name != "Thief")
                                {

                                    guardias[i].GetComponent<GuardiaSc>().ChangeTarget();

                                }

                                // Within 0.15 of the player the guard starts its search; the
                                // checking test here and the one inside Reach keep it from
                                // starting twice.
                                if (Vector2.Distance(new Vector2(guardias[i].transform.position.x, 0), new Vector2(target[i].position.x, 0)) < 0.15f && target[i].gameObject.name == "Thief" && !checking[i])
                                {
                                    guardias[i].GetComponent<GuardiaSc>().Reach();
                                }

                                if (warn[i])
                                {

                                    // A warned guard stands still with its walk animation off
                                    // until GuardiaSc.EndWarn clears warn.
                                    ganim[i].SetBool("Walking", false);

                                }

                            }
                            else
                            {
                                // An attacking guard stops walking and plays its attack; pressing
                                // E then starts Restore, and the restore flag keeps it from
                                // starting twice.
                                ganim[i].SetBool("Walking", false);
                                ganim[i].SetBool("Attack", true);
                                if (Input.GetKeyDown(KeyCode.E) && !restore)
                                {

                                    StartCoroutine(Restore());

                                }
                            }

                        }
                        //player actions, once a frame; not on the E that started Restore above

                        if (Input.GetKeyDown(KeyCode.E) && !restore)
                        {
                            if (player.GetComponent<Player>().RHidOK() && onHid != null)
                            {
                                onHid();
                            }
                            if(player.GetComponent<Player>().RPanel())
                            {
                                if (onPad != null)
                                {
                                    onPad();
                                }
                            }

                        }
                    }

                }
            }
                



        }

        /// <summary>
        /// Rebuilds level 1. It revives the player, resets both elevator animators and the first
        /// three guards' positions, and runs LevelUp from 0. After 0.2 s it places the player at
        /// its start point and clears the guard flags. It keeps restore set for another 4.8 s, so
        /// Update ignores guards and E for 5 s in all. It indexes guards 0 to 2 and elevators 0 to
        /// 1.
        /// </summary>
        IEnumerator Restore()
        {

            restore = true;
            player.GetComponent<Player>().Revive();
            // Both flags are set so the start-menu E is not needed again.
            ready = start = true;
            // LevelUp increments before it switches, so 0 here makes it enter level 1 with that
            // level's camera target and ambient clip.
            level = 0;
            elevator[0].GetComponent<Animator>().SetTrigger("Reset");
            elevator[1].GetComponent<Animator>().SetTrigger("Reset");
            guardias[0].GetComponent<GuardiaSc>().RestorePos();
            guardias[1].GetComponent<GuardiaSc>().RestorePos();
            guardias[2].GetComponent<GuardiaSc>().RestorePos();
            LevelUp();
            yield return new WaitForSeconds(0.2f);
            player.transform.position = new Vector3(-3.2f, 1f, 0);
            playeract = true; 
            rush = 1;
            alarm = false;
            for (int i = 0; i < 3; i++)
            {

                guardias[i].GetComponent<GuardiaSc>().ResG();

            }
            yield return new WaitForSeconds(4.8f);
            restore = false;
        }
    }
}
