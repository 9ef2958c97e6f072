using UnityEngine;

public class PlayerSelection : MonoBehaviour
{
    // The skin chosen in the menu, an index into MainManger.playerMats.
    public static int playerIndex;
}
