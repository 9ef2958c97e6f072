using UnityEngine;

public class MainMenuHandler : MonoBehaviour
{
    // The mission chosen in the menu, an index into MainManger.missions.
    public static int missionNum;
}
