/*
 * Restart calls Death on the Player component of the assigned player object.
 */
using Prisma;
using UnityEngine;

namespace Prisma.Main
{ 
    public class Credits : MonoBehaviour
    {
        [SerializeField]private GameObject player;
        public void Restart()
        {
            player.GetComponent<Player>().Death();
        }   
    }
}
