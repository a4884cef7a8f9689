/*
 * Carries the player, the object named Thief, up to the next level. Entering the trigger closes
 * the door and plays its sound; after half a second the elevator plays its own sound and its Up
 * animation. ElevTop asks the manager object's GameMngr to advance the level.
 */
using Prisma;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prisma.Main
{
    public class Elevator : MonoBehaviour
    {
        [SerializeField] private GameObject door;
        [SerializeField] private GameObject mng;

        private void OnTriggerEnter2D(Collider2D col)
        {
            if(col.gameObject.name == "Thief")
            {

                StartCoroutine(NextLevel());

            }

        }

        IEnumerator NextLevel()
        {
            door.GetComponent<Animator>().SetTrigger("Close");
            door.GetComponent<AudioSource>().Play();

            yield return new WaitForSeconds(0.5f);
            GetComponent<AudioSource>().Play();
            GetComponent<Animator>().SetTrigger("Up");

        }

        public void ElevTop()
        {
            mng.GetComponent<GameMngr>().LevelUp();
        }
    }
}
