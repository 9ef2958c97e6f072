// Stand-in for the bought third-person character controller: only the health that the game's
// scripts add to. It moves and animates nothing.
using UnityEngine;

namespace Invector.vCharacterController
{
    public class vThirdPersonController : MonoBehaviour
    {
        public float currentHealth;
    }
}
