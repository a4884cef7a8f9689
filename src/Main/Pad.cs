/*
 * Runs a wave-matching puzzle: a target `wave` and an editable `hwave` get the same random texture
 * but separately rolled tiling and scroll speed. While the `pad` object is active, the direction,
 * `onS` and `onD` events from GameMngr step `hwave`'s scale and speed. Toggling the pad off runs
 * Check, which compares the two materials and, on a match, plays the current level's door sound
 * and fires its open trigger. The static `padact` mirrors whether the pad is open, and Player
 * reads it to lock movement. OnDestroy removes exactly the handlers Start added, so the static
 * events keep no reference to a destroyed instance.
 */
using UnityEngine;
using System.Collections;

namespace Prisma.Main
{
    public class Pad : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] door;
        [SerializeField]
        private GameObject pad;
        /// <summary>
        /// Static, so it is shared by every Pad and read directly as Pad.padact by Player.
        /// </summary>
        public static bool padact;
        [SerializeField]
        private GameObject wave;
        [SerializeField]
        private GameObject hwave;
        /// <summary>
        /// After PadReset these three hold `hwave`'s settings, not `wave`'s, because the second
        /// roll overwrites the first; every handler steps from those values.
        /// </summary>
        private int scaleX;    
        private int scaleY;
        private int speedX;
        private bool roof;
        [SerializeField]
        private AudioClip[] clips;
        private AudioSource source;
        [SerializeField]
        private Texture[] waves;
        private Texture selectedTex;


        void Start()
        {
            source = GetComponent<AudioSource>();
            GameMngr.onLeft += OnLeft;
            GameMngr.onRight += OnRight;
            GameMngr.onUp += OnUp;
            GameMngr.onDown += OnDown;
            GameMngr.onD += OnD;
            GameMngr.onS += OnS;
            GameMngr.onPad += OnPad;
            // Rolls the first puzzle as soon as the handlers are in place.
            PadReset();

            roof = false;
        }

        void OnDestroy()
        {
            GameMngr.onLeft -= OnLeft;
            GameMngr.onRight -= OnRight;
            GameMngr.onUp -= OnUp;
            GameMngr.onDown -= OnDown;
            GameMngr.onD -= OnD;
            GameMngr.onS -= OnS;
            GameMngr.onPad -= OnPad;
        }


        /// <summary>
        /// Random.Range with ints excludes the upper bound, so the texture index is 0 to 2 and
        /// `waves` needs at least three entries. Scales and speed roll 1 to 4, so the target never
        /// uses 5, although the handlers let `hwave` reach 5.
        /// </summary>
        public void PadReset()
        {
            selectedTex = waves[Random.Range(0, 3)];
            wave.GetComponent<Renderer>().material.SetTexture("_MainTex", selectedTex);
            hwave.GetComponent<Renderer>().material.SetTexture("_MainTex", selectedTex);

            scaleX = Random.Range(1, 5);
            scaleY = Random.Range(1, 5);
            speedX = Random.Range(1, 5);

            wave.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(scaleX, scaleY));
            wave.GetComponent<Renderer>().material.SetInt("_ScrollXSpeed", speedX);

            // Clears the flag without touching `pad`'s active state; OnPad re-reads it from
            // `pad.activeSelf` on the next toggle.
            padact = false;

            // An independent roll for `hwave`, so the two waves usually start different, e.g.
            // `wave` at scale (2,3) speed 4 and `hwave` at (1,3) speed 2.
            scaleX = Random.Range(1, 5);
            scaleY = Random.Range(1, 5);
            speedX = Random.Range(1, 5);

            hwave.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(scaleX, scaleY));
            hwave.GetComponent<Renderer>().material.SetInt("_ScrollXSpeed", speedX);
        }

        public bool RPadAct()
        {
            return padact;
        }

        /// <summary>
        /// Lowers `hwave`'s scroll speed only while the pad is open, wrapping below 1 back to 5: 3
        /// becomes 2, 1 becomes 5.
        /// </summary>
        private void OnS()
        {
            if (padact)
            {
                if(speedX > 1)
                {
                    speedX -= 1;
                }
                else
                {
                    speedX = 5;
                }
            
                hwave.GetComponent<Renderer>().material.SetInt("_ScrollXSpeed", speedX);
            }
        }

        /// <summary>
        /// Mirror of OnS: raises the speed and wraps 5 back to 1.
        /// </summary>
        private void OnD()
        {
            if (padact)
            {
                if (speedX < 5)
                {
                    speedX += 1;
                }
                else
                {
                    speedX = 1;
                }

                hwave.GetComponent<Renderer>().material.SetInt("_ScrollXSpeed", speedX);
            }
        }

        /// <summary>
        /// Steps scaleY down with the same 1-to-5 wrap and reapplies the full scale pair to
        /// `hwave`.
        /// </summary>
        private void OnDown()
        {
            if (padact)
            {
                if (scaleY > 1)
                {
                    scaleY -= 1;
                }
                else
                {
                    scaleY = 5;
                }

                hwave.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(scaleX, scaleY));
            }
        }

        /// <summary>
        /// Steps scaleY up, wrapping 5 to 1.
        /// </summary>
        private void OnUp()
        {
            if (padact)
            {
                if (scaleY < 5)
                {
                    scaleY += 1;
                }
                else
                {
                    scaleY = 1;
                }

                hwave.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(scaleX, scaleY));
            }
        }

        /// <summary>
        /// Steps scaleX up, wrapping 5 to 1.
        /// </summary>
        private void OnRight()
        {
            if (padact)
            {
                if (scaleX < 5)
                {
                    scaleX += 1;
                }
                else
                {
                    scaleX = 1;
                }

                hwave.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(scaleX,scaleY));
            }
        }

        /// <summary>
        /// Steps scaleX down, wrapping 1 to 5.
        /// </summary>
        private void OnLeft()
        {
            if (padact)
            {
                if (scaleX > 1)
                {
                    scaleX -= 1;
                }
                else
                {
                    scaleX = 5;
                }

                hwave.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(scaleX, scaleY));
            }
        }

        /// <summary>
        /// Toggles the pad. Closing it submits the current `hwave` for checking, and opening it
        /// plays a random clip.
        /// </summary>
        private void OnPad()
        {
            if (pad.activeSelf)
            {
                // StartCoroutine runs Check up to its first yield at once, so the comparison and
                // result sound happen before the pad is hidden.
                StartCoroutine(Check());
                pad.SetActive(false);
            }
            else
            {
                pad.SetActive(true);
                // Picks index 2, 3 or 4, so `clips` needs at least five entries.
                source.clip = clips[Random.Range(2, 5)];
                source.Play();
            }

            padact = pad.activeSelf;
        }

        /// <summary>
        /// Decides pass or fail, then plays the result clip for half a second.
        /// </summary>
        IEnumerator Check()
        {
            source.Stop();

            // Also compares `_ScrollYSpeed`, which no method in this class sets, so that value
            // must already match on both materials. The scales are compared as Vector2 values
            // built from whole numbers, so equal settings compare exactly.
            if (hwave.GetComponent<Renderer>().material.GetInt("_ScrollYSpeed") == wave.GetComponent<Renderer>().material.GetInt("_ScrollYSpeed") &&
                hwave.GetComponent<Renderer>().material.GetInt("_ScrollXSpeed") == wave.GetComponent<Renderer>().material.GetInt("_ScrollXSpeed") && 
                hwave.GetComponent<Renderer>().material.GetTextureScale("_MainTex") == wave.GetComponent<Renderer>().material.GetTextureScale("_MainTex"))
            {
                source.clip = clips[1];
                // The GameMngr on this same GameObject supplies the level, which is 1-based: level
                // 1 uses `door[0]`.
                door[gameObject.GetComponent<GameMngr>().RLevel() - 1].GetComponent<AudioSource>().Play();

                // Any level outside 1 to 3 still plays the door sound but fires no animator
                // trigger.
                switch (GetComponent<GameMngr>().RLevel())
                {
                    case 1:
                        door[gameObject.GetComponent<GameMngr>().RLevel() - 1].GetComponent<Animator>().SetTrigger("Open");
                        break;
                    case 2:
                        door[gameObject.GetComponent<GameMngr>().RLevel() - 1].GetComponent<Animator>().SetTrigger("Open2");
                        break;
                    case 3:
                        door[gameObject.GetComponent<GameMngr>().RLevel() - 1].GetComponent<Animator>().SetTrigger("Open3");
                        // Only solving level 3 sets the flag that RRoof reports.
                        roof = true;
                        break;
                }
            }
            else
            {
                source.clip = clips[0];
            }
            
            source.loop = false;
            source.Play();
            
            // Plays the pass or fail clip for 0.5 seconds, then cuts it.
            yield return new WaitForSeconds(0.5f);
            source.Stop();
        }

        public bool RRoof()
        {
            return roof;
        }
    }
}
