/*
 * Holds one guard's state and reactions, while GameMngr reads these flags each frame and does the
 * moving. The guard patrols between pointA and pointB. A trigger named Sound, while GameMngr.rush
 * is 1, plays the first clip and sets warn; EndWarn switches to a looping second clip and sets
 * endwarn, after which GameMngr chases the player. Reach runs a one-second Check that turns the
 * sprite back and forth and then returns the guard to patrol. Touching the object named Thief sets
 * attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Prisma.Main
{
    public class GuardiaSc : MonoBehaviour
    {
        //Assegnare i target Unity
        [SerializeField] private Transform pointA;
        [SerializeField] private Transform pointB;
        [SerializeField] private Transform IPos;
        /// <summary>
        /// Read by GameMngr through Target; every assignment in this class sets it to pointA or
        /// pointB.
        /// </summary>
        public Transform target;

        public bool warn;
        public bool endwarn;
        public bool checking;
        public bool attack;

        private Animator anim;
        private SpriteRenderer rend;
        [SerializeField] private AudioClip[] fx;
        private AudioSource source;
        //gestione guardie
        [SerializeField] private float walksp = 0.2f;
        /// <summary>
        /// Blocks a second Sound trigger until Check or ResG clears it.
        /// </summary>
        private bool alert;

        void Start()
        {
            alert = false;
            attack = false;
            target = pointA;
            warn = false;
            checking = false;
            anim = GetComponent<Animator>();
            rend = GetComponent<SpriteRenderer>();
            source = GetComponent<AudioSource>();
        }

        /// <summary>
        /// Moves the guard back to IPos only; Restore clears the flags separately with ResG 0.2 s
        /// later.
        /// </summary>
        public void RestorePos()
        {
            gameObject.transform.position = IPos.position;
        }

        public void ResG()
        {
            anim.SetBool("Attack", false);
            anim.SetBool("Walking", false);
            anim.SetBool("Idle", true);
            alert = false;
            attack = false;
            target = pointA;
            warn = false;
            endwarn = false;
            checking = false;
        }

        public Transform Target()
        {
            return target;
        }

        public bool RWarn()
        {
            return warn;
        }

        public bool REndWarn()
        {
            return endwarn;
        }
        public bool RAttack()
        {
            return attack;
        }

        /// <summary>
        /// Swaps between the two patrol points; any target other than pointA becomes pointA.
        /// </summary>
        public void ChangeTarget()
        {

            if(target == pointA)
            {
                target = pointB;
            }
            else
            {
                target = pointA;
            }

        }

        public void Reach()
        {
            if(!checking)
            {
                StartCoroutine(Check());
            }
        }
        
        public bool RCheck()
        {
            return checking;
        }

        /// <summary>
        /// Lasts one second in total: four 0.25 s waits while the flip alternates. It then heads
        /// for the other patrol point and stops the looping alert sound. It also clears alert and
        /// endwarn, so GameMngr goes back to patrol speed and a Sound trigger can alert the guard
        /// again.
        /// </summary>
        IEnumerator Check()
        {
            checking = true;

            rend.flipX = true;
            yield return new WaitForSeconds(0.25f);
            rend.flipX = false;
            yield return new WaitForSeconds(0.25f);
            rend.flipX = true;
            yield return new WaitForSeconds(0.25f);
            rend.flipX = false;
            yield return new WaitForSeconds(0.25f);


            checking = false;
            ChangeTarget();
            source.loop = false;
            source.Stop();
            alert = false;
            endwarn = false;
        }

        void OnTriggerEnter2D(Collider2D trig)
        {
            // Reacts only while guards move at patrol speed (rush 1) and this guard is not already
            // alerted.
            if(trig.gameObject.name == "Sound" && GameMngr.rush == 1 && !alert)
            {
                source.clip = fx[0];
                source.Play();
                alert = true;
                warn = true;
                anim.SetTrigger("Warn");
            }
        }

        void OnCollisionEnter2D(Collision2D col)
        {
            if(col.gameObject.name == "Thief")
            {
                // attack stays true until ResG clears it; meanwhile GameMngr holds this guard
                // still and waits for E.
                attack = true;
            }
        }

        /// <summary>
        /// Clears warn so GameMngr lets the guard walk again, and sets endwarn so the guard targets
        /// the player at rush 2.
        /// </summary>
        public void EndWarn()
        {
            source.clip = fx[1];
            source.loop = true;
            source.Play();
            warn = false;
            endwarn = true;
        }

    }
}
