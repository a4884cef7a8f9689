/*
 * A two-stop elevator gated by the manager's current level. The object named Thief entering its
 * trigger runs stop 0 at level 2. At level 3 it runs stop 1, but only if the manager's Pad reports
 * RRoof; at other levels nothing happens. NextLevel closes the matching door (stop 0 also opens
 * door 1) and plays that door's sound. Half a second later it plays its own sound and the Up1 or
 * Up2 animation. ElevTop asks the manager's GameMngr to advance the level.
 */
using Prisma;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prisma.Main
{
    public class Elevator2 : MonoBehaviour
    {
        [SerializeField] private GameObject[] door;
        [SerializeField] private GameObject mng;

        private void Start()
        {

            // Static event: the handler is removed again in OnDestroy.
            GameMngr.onNextLvl += OnNextLvl;

        }

        private void OnDestroy()
        {
            GameMngr.onNextLvl -= OnNextLvl;
        }

        private void OnNextLvl()
        {
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.gameObject.name == "Thief" && mng.GetComponent<GameMngr>().RLevel() == 2)
            {

                StartCoroutine(NextLevel(0));

            } else if (col.gameObject.name == "Thief" && mng.GetComponent<GameMngr>().RLevel() == 3 && mng.GetComponent<Pad>().RRoof())
            {

                StartCoroutine(NextLevel(1));

            }

        }

        IEnumerator NextLevel(int i)
        {
            if (i == 0)
            {

                door[i].GetComponent<Animator>().SetTrigger("Close2");
                // Stop 0 also opens door[1], so door needs at least two entries.
                door[i + 1].GetComponent<Animator>().SetTrigger("Open3");

            }
            if (i == 1)
            {
                door[i].GetComponent<Animator>().SetTrigger("Close3");
            }
            door[i].GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(0.5f);
            GetComponent<AudioSource>().Play();
            if (i == 0)
            {
                GetComponent<Animator>().SetTrigger("Up1");
            }
            if (i == 1)
            {
                GetComponent<Animator>().SetTrigger("Up2");
            }
        }

        public void ElevTop()
        {
            mng.GetComponent<GameMngr>().LevelUp();
        }
    }
}
