/*
 * Drives the player character by subscribing to GameMngr's static move, run and hide events,
 * acting only when GameMngr.playeract allows it and Pad.padact shows the pad is closed. Each move
 * event shifts the transform by one frame's distance, doubled while running, then clamps x. Hiding
 * makes the body kinematic, disables its collider and applies the sorting order set by the last
 * hide spot entered. Trigger contacts set flags for hide spots, the panel, the elevator and the
 * camera alarm. Leaving the object named Prisma swaps in the win animator and sets GGPrisma, which
 * blocks moving, starting to run and hiding; enemy collisions call Death.
 */
using UnityEngine;

namespace Prisma.Main
{
    public class Player : MonoBehaviour
    {
        /// <summary>
        /// Units per second, scaled by deltaTime and the step multiplier: a run step at 60 fps
        /// moves about 0.3 × 2 / 60 = 0.01.
        /// </summary>
        [SerializeField]
        private float movspeed = 0.3f;
        private bool run;
        private bool hidden;
        /// <summary>
        /// Set while inside a hide-spot trigger; OnHid can only hide when it is true.
        /// </summary>
        public bool hidok;
        public bool panel;
        private Rigidbody2D rig;
        private Collider2D colplayer;
        private SpriteRenderer rend;
        private Animator anim;
        [SerializeField]
        private Animator sanim;
        /// <summary>
        /// Sorting order used while hidden, set by whichever hide spot was entered last.
        /// </summary>
        private int hidlay;
        [SerializeField]
        private Transform elevatorT;
        /// <summary>
        /// Static, set when the player enters the object named Elevator.
        /// </summary>
        public static bool elevatorB;
        [SerializeField]
        private AudioClip[] fx;
        private AudioSource source;
        [SerializeField]
        private GameObject mngr;
        [SerializeField]
        private GameObject[] cameras;
        private bool dead;
        /// <summary>
        /// Set after leaving the object named Prisma; from then on the move, run-on and hide
        /// handlers do nothing.
        /// </summary>
        private bool GGPrisma;
        [SerializeField]
        private RuntimeAnimatorController playeranim;
        [SerializeField]
        private RuntimeAnimatorController winanim;
        [SerializeField]
        private GameObject prisma;
        [SerializeField]
        private AudioClip[] victory;
        [SerializeField] private Animator canvasc;

        void Start()
        {
            GameMngr.onRight += OnRight;
            GameMngr.onLeft += OnLeft;
            GameMngr.onRunOn += OnRunOn;
            GameMngr.onRunOff += OnRunOff;
            GameMngr.onHid += OnHid;
            // Starts on the normal controller; OnTriggerExit2D later swaps in `winanim`.
            GetComponent<Animator>().runtimeAnimatorController = playeranim;
            rig = gameObject.GetComponent<Rigidbody2D>();
            colplayer = gameObject.GetComponent<Collider2D>();
            rend = gameObject.GetComponent<SpriteRenderer>();
            anim = gameObject.GetComponent<Animator>();
            source = gameObject.GetComponent<AudioSource>();
            anim.SetBool("Dead", false);
            panel = false;
            dead = false;
            GGPrisma = false;
            prisma.SetActive(true);
        }

        void OnDestroy()
        {
            GameMngr.onRight -= OnRight;
            GameMngr.onLeft -= OnLeft;
            GameMngr.onRunOn -= OnRunOn;
            GameMngr.onRunOff -= OnRunOff;
            GameMngr.onHid -= OnHid;
        }

        /// <summary>
        /// Toggles hiding, and only while GGPrisma is unset and the pad is closed.
        /// </summary>
        private void OnHid()
        {
            if (!GGPrisma)
            {
                if (!Pad.padact)
                {
                    // The else branch also runs when `hidok` is false, so firing the event outside
                    // a hide spot always restores the visible, solid state.
                    if (hidok && !hidden)
                    {
                        hidden = true;
                        rig.isKinematic = true;
                        colplayer.enabled = false;
                        rend.color = new Color(0.5f, 0.5f, 0.5f);
                        // A negative order such as -6 draws the sprite behind objects at order 0,
                        // and 6 draws it in front.
                        rend.sortingOrder = hidlay;
                        anim.SetBool("Hiding", true);
                    }
                    else
                    {
                        hidden = false;
                        rig.isKinematic = false;
                        colplayer.enabled = true;
                        rend.color = new Color(1, 1, 1);
                        rend.sortingOrder = 0;
                        anim.SetBool("Hiding", false);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike OnRunOn this is not gated by GGPrisma, so running can still be switched off after
        /// the win.
        /// </summary>
        private void OnRunOff()
        {
            if(GameMngr.playeract && !Pad.padact)
            {
                run = false;
                anim.SetBool("Running", false);
            }
        }

        private void OnRunOn()
        {
            if (!GGPrisma)
            {
                if (GameMngr.playeract && !Pad.padact)
                {
                    run = true;
                    anim.SetBool("Running", true);
                }
            }
        }

        /// <summary>
        /// A walk step uses multiplier 1 and a run step 2. Hidden players and an open pad get no
        /// step.
        /// </summary>
        private void OnLeft()
        {
            if (!GGPrisma)
            {
                if (GameMngr.playeract && !run && !hidden && !Pad.padact)
                {
                    StartCoroutine(TurnL(1));
                    anim.SetTrigger("Walking");
                    sanim.SetTrigger("Walk");
                }
                else if (GameMngr.playeract && run && !hidden && !Pad.padact)
                {
                    StartCoroutine(TurnL(2));
                    sanim.SetTrigger("Run");
                }

                // StartCoroutine runs the Translate at once, so the clamp keeps each step within -4
                // and 4.5.
                gameObject.transform.position = new Vector2(Mathf.Clamp(gameObject.transform.position.x, -4, 4.5f), gameObject.transform.position.y);
                // The player turns to face left even when no step was taken, for example while
                // hidden.
                rend.flipX = true;
            }
        }

        /// <summary>
        /// Only the Translate does any work, and it runs before the first yield; the wait has
        /// nothing after it.
        /// </summary>
        System.Collections.IEnumerator TurnL(int v)
        {
            gameObject.transform.Translate(Vector2.left * movspeed * v * Time.deltaTime);
            yield return new WaitForSeconds(0.5f);
        }

        System.Collections.IEnumerator TurnR(int v)
        {
            gameObject.transform.Translate(Vector2.right * movspeed * v * Time.deltaTime);
            yield return new WaitForSeconds(0.5f);
        }

        private void OnRight()
        {
            if (!GGPrisma)
            {
                if (GameMngr.playeract && !run && !hidden && !Pad.padact)
                {
                    StartCoroutine(TurnR(1));
                    anim.SetTrigger("Walking");
                    sanim.SetTrigger("Walk");
                }
                else if (GameMngr.playeract && run && !hidden && !Pad.padact)
                {
                    StartCoroutine(TurnR(2));
                    sanim.SetTrigger("Run");
                }

                // The same x range as for left steps.
                gameObject.transform.position = new Vector2(Mathf.Clamp(gameObject.transform.position.x, -4, 4.5f), gameObject.transform.position.y);
                rend.flipX = false;
            }
        }

        public bool RHidOK()
        {
            return hidok;
        }

        public bool RPanel()
        {
            return panel;
        }

        /// <summary>
        /// Hide-spot names choose the sorting order: Puerta gives -6 (behind) and Planta gives 6
        /// (in front).
        /// </summary>
        private void OnTriggerEnter2D(Collider2D trig)
        {
            if(trig.gameObject.name == "Puerta" || trig.gameObject.name == "Planta")
            {
                if(trig.gameObject.name == "Puerta")
                {
                    hidlay = -6;
                }

                if(trig.gameObject.name == "Planta")
                {
                    hidlay = 6;
                }

                hidok = true;
            }

            // The panel counts only when the trigger also reports touching the player's collider.
            if(trig.gameObject.name == "Panel" && trig.IsTouching(gameObject.GetComponent<Collider2D>()))
            {
                panel = true;
            }

            // Raises the alarm only while neither camera is already alarmed, and needs two
            // `cameras` entries that carry CameraSc.
            if (trig.gameObject.name == "Camera" && !cameras[0].GetComponent<CameraSc>().RAlarm() && !cameras[1].GetComponent<CameraSc>().RAlarm())
            {
                mngr.GetComponent<GameMngr>().Alarm();
                cameras[0].GetComponent<CameraSc>().Alert();
                cameras[1].GetComponent<CameraSc>().Alert();
            }

            if(trig.gameObject.name == "Elevator")
            {
                elevatorB = true;
            }
        }

        private void OnTriggerExit2D(Collider2D trig)
        {
            if(trig.gameObject.name == "Puerta"  || trig.gameObject.name == "Planta")
            {
                // This clears `hidok` and the sorting order but not `hidden`; a player still
                // hidden stays kinematic until the next hide event, which then takes the unhide
                // branch.
                hidok = false;
                rend.sortingOrder = 0;
            }

            if(trig.gameObject.name == "Panel")
            {
                panel = false;
            }

            // Exiting the Prisma trigger, not entering it, marks the win.
            if(trig.gameObject.name == "Prisma")
            {
                gameObject.GetComponent<Animator>().runtimeAnimatorController = winanim;
                GGPrisma = true;
            }
        }

        public void Credits()
        {
            // Fires the Credits trigger on the Animator attached to `canvasc`.
            canvasc.GetComponent<Animator>().SetTrigger("Credits");
        }

        /// <summary>
        /// Hands victory handling to the manager object's GameMngr.
        /// </summary>
        public void Victory()
        {
            mngr.GetComponent<GameMngr>().Victory();
        }

        /// <summary>
        /// Reverses Death's body and animation changes. It re-enables the BoxCollider2D, which must
        /// be the same collider Death disabled through Collider2D.
        /// </summary>
        public void Revive()
        {
            dead = false;
            anim.SetBool("Dead", false);
            rig.isKinematic = false;
            gameObject.GetComponent<BoxCollider2D>().enabled = true;
        }

        public bool RDead()
        {
            return dead;
        }

        public bool RGGP()
        {
            return GGPrisma;
        }

        public void StopMusic()
        {
            source.Stop();
            source.loop = false;
        }

        /// <summary>
        /// Hides `prisma` and plays `victory[0]`; WindowBr uses index 1, so `victory` needs two
        /// entries.
        /// </summary>
        public void Prismarob()
        {
            prisma.SetActive(false);
            source.clip = victory[0];
            source.Play();
        }

        public void WindowBr()
        {
            source.clip = victory[1];
            source.Play();
        }

        /// <summary>
        /// Because hiding disables the collider, enemy collisions cannot happen while hidden.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D col)
        {
            if (col.gameObject.tag == "Enemy")
            {
                Death();
            }
        }

        /// <summary>
        /// Marks the player dead and plays `fx[0]`. The player then stops reacting to physics and
        /// contacts.
        /// </summary>
        public void Death()
        {
            anim.SetBool("Dead", true);
            dead = true;
            source.clip = fx[0];
            source.Play();
            // Clearing the shared flag stops this class's move and run handlers, which all require
            // GameMngr.playeract.
            GameMngr.playeract = false;
            rig.isKinematic = true;
            gameObject.GetComponent<Collider2D>().enabled = false;
        }
    }
}
