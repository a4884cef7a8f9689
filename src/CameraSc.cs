/*
 * Plays a security camera's alarm sequence through its AudioSource and reports whether that
 * sequence is running. Alert starts a coroutine that plays clip 2 at full volume for half a
 * second, then loops clip 1 at half volume for 4.5 seconds, and then plays clip 0 once at quarter
 * volume and half pitch. The alarm flag is true from the first step until the last clip starts,
 * which is about five seconds.
 */
using Prisma;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prisma
{
    public class CameraSc : MonoBehaviour
    {
        [SerializeField] private AudioClip[] clips;
        private AudioSource source;
        private bool alarm;
        [SerializeField] private GameObject player;
        // Start is called before the first frame update
        void Start()
        {
            alarm = false;
            // Alert and Sound both use source, so it must be set here before either of them is
            // called.
            source = GetComponent<AudioSource>();
        }  

        public void Alert()
        {
            StartCoroutine(AlertTime());
        }

        IEnumerator AlertTime()
        {

            alarm = true;
            source.Stop();
            source.clip = clips[2];
            source.volume = 1f;
            source.pitch = 1;
            source.Play();
            yield return new WaitForSeconds(0.5f);
            source.Stop();
            source.clip = clips[1];
            source.volume = 0.5f;
            source.pitch = 1;
            source.loop = true;
            source.Play();
            yield return new WaitForSeconds(4.5f);
            source.Stop();
            source.clip = clips[0];
            source.loop = false;
            source.volume = 0.25f;
            source.pitch = 0.5f;
            source.Play();
            alarm = false;

        }

        public bool RAlarm()
        {
            return alarm;
        }

        public void Sound()
        {
            source.Play();
        }
    }
}
