using UnityEngine;

public class GameControl : MonoBehaviour
{
    // Whether the player is driving a vehicle.
    public static bool driving;
}
