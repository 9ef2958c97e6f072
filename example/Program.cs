// The host's part for the gameplay scene: lays the scene out as its scene file would, runs its
// frames through the engine stand-in and passes typed commands to MainManger as the scene's
// buttons and the other gameplay scripts would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Invector.vCharacterController;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameScene
{
    /// <summary>
    /// The manager of the latest Load. Main reads commands only while it is not equal to null.
    /// MonoBehaviour's == treats a destroyed behaviour as null, so a command that loads another
    /// scene ends the loop.
    /// </summary>
    public static MainManger manager;
    // The laid-out objects that the screen line names while they are active.
    static List<GameObject> shown;

    // Loads the gameplay scene with the mission and the skin that the menu chose, and runs its
    // first frame (Awake, Start).
    public static MainManger Load(int mission, int skin)
    {
        // Loading a scene first ends the current one: every behaviour of an earlier Load is marked
        // destroyed and its coroutines are dropped, so all made below belongs to the new scene.
        // The mission and skin need only be set before the frame at the end, where Awake and Start
        // run.
        SceneManager.LoadScene(1);
        MainMenuHandler.missionNum = mission;
        PlayerSelection.playerIndex = skin;
        shown = new List<GameObject>();
        // AddComponent only queues the manager; its Awake and Start wait for the Frame call at the
        // end, so every field set below is ready by then.
        MainManger m = manager = new GameObject("MainManger").AddComponent<MainManger>();
        // Each name must be a public GameObject field of MainManger; GetField gives null for any
        // other name and SetValue then throws. These panels start hidden.
        foreach (string name in "PausePanel completedPanel failedPanel noVideoPanel insufficientCash rewarded progressPanel getWebPanel penaltyText coinsAwarded".Split(' '))
        {
            typeof(MainManger).GetField(name).SetValue(m, Show(name, false));
        }
        foreach (string name in "progressText progressTextNew swingAvail webAvail coinsText".Split(' '))
        {
            typeof(MainManger).GetField(name).SetValue(m, new GameObject(name).AddComponent<Text>());
        }
        m.Players = new GameObject("Players");
        m.Players.AddComponent<Animator>();
        m.Players.AddComponent<vThirdPersonController>().currentHealth = 100;
        m.playerBody = m.Players.AddComponent<SkinnedMeshRenderer>();
        // Skin index 0 picks RedSuit and 1 picks BlackSuit.
        m.playerMats = new[] { new Material { name = "RedSuit" }, new Material { name = "BlackSuit" } };
        m.jumpHide = new[] { Show("jumpBtn", true), Show("highJumpBtn", true) };
        m.pistolBtns = new[] { Show("fireBtn", false), Show("aimBtn", false) };
        m.throwRope = new GameObject("throwRope").AddComponent<Button>();
        m.throwRope.interactable = false;
        m.throwRope.gameObject.AddComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        m.missions = new Mission[2];
        m.MissionObjects = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            string prefix = "Mission" + i;
            Transform start = new GameObject(prefix + "Start").transform;
            // Mission i starts at x = 100 * i, z = 20, so mission 1 starts at x = 100.
            start.position = new Vector3 { x = 100 * i, z = 20 };
            m.MissionObjects[i] = Show(prefix, false);
            // Targets: 4 cars, 2 bikes, 2 civilians, 2 gangsters in mission 0; 2, 2, 1, 3 in mission 1.
            int gangsters = 2 + i;
            m.missions[i] = new Mission
            {
                playerPosition = start,
                Boss = Show(prefix + "Boss", false),
                gangsters = Enumerable.Range(0, gangsters).Select(g => Show(prefix + "Gangster" + g, g == 0 && i == mission)).ToArray(),
                carsToDestroy = 4 - 2 * i,
                bikesToDestroy = 2,
                civiliansToKill = 2 - i,
                gangstersToKill = gangsters
            };
        }
        m.statsSliders = new StatsSliders();
        // One Image per public field of StatsSliders, named after the field and starting at fill
        // 0; Screen reads the same fields back.
        foreach (var field in typeof(StatsSliders).GetFields())
        {
            Image slider = new GameObject(field.Name).AddComponent<Image>();
            slider.fillAmount = 0;
            field.SetValue(m.statsSliders, slider);
        }
        EngineHost.Frame();
        return m;
    }

    static GameObject Show(string name, bool active)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(active);
        shown.Add(gameObject);
        return gameObject;
    }

    // One line of what the screen shows.
    public static string Screen()
    {
        MainManger m = manager;
        Vector3 p = m.Players.transform.position;
        return $"coins {m.coinsText.text} | web {m.webAvail.text} | swing {m.swingAvail.text} | progress {m.progressText.text} / {m.progressTextNew.text}"
            + " | sliders " + string.Join(" ", typeof(StatsSliders).GetFields().Select(f => ((Image)f.GetValue(m.statsSliders)).fillAmount.ToString("0.##")))
            + " | shown " + string.Join(",", shown.Where(g => g.activeSelf).Select(g => g.name))
            + $" | rope interactable {m.throwRope.interactable} alpha {m.throwRope.GetComponent<Image>().color.a} | player at {p.x},{p.y},{p.z}"
            + $" skin {m.playerBody.material.name} anim {m.Players.GetComponent<Animator>().state} health {m.Players.GetComponent<vThirdPersonController>().currentHealth} | timeScale {Time.timeScale}";
    }

    // Runs one typed command: METHOD [ARG], FIELD=VALUE, wait SECONDS or key KEY.
    static void Run(string line)
    {
        // Splits at the first space only, so the rest stays one argument: "wait 2.5" gives
        // words[1] = "2.5", which runs 160 frames.
        string[] words = line.Split(' ', 2);
        if (words[0] == "wait")
        {
            // Returns before the extra frame at the end, since Run has already advanced time.
            EngineHost.Run(double.Parse(words[1], CultureInfo.InvariantCulture));
            return;
        }
        if (words[0] == "key")
        {
            // The key is held for the frame run at the end, where GetKeyDown sees it during
            // Update.
            EngineHost.Press(Enum.Parse<KeyCode>(words[1]));
        }
        else if (line.Contains('='))
        {
            // A text such as "carsDestroyed=4" sets the int field to 4. ChangeType converts the
            // trimmed string to the field's type and throws if it cannot.
            string[] pair = line.Split('=', 2);
            var field = typeof(MainManger).GetField(pair[0].Trim());
            field.SetValue(manager, Convert.ChangeType(pair[1].Trim(), field.FieldType));
        }
        else
        {
            // Looks the method up by its public name. A method without parameters never reads
            // words[1]. A method with a parameter but no typed argument fails on words[1], and
            // Main prints that error. A returned IEnumerator is started as a coroutine and runs to
            // its first yield at once.
            var method = typeof(MainManger).GetMethod(words[0]);
            if (method.Invoke(manager, method.GetParameters().Select(p => Convert.ChangeType(words[1], p.ParameterType)).ToArray()) is IEnumerator routine)
            {
                manager.StartCoroutine(routine);
            }
        }
        EngineHost.Frame();
    }

    // Arguments: the mission number and the skin index, as the menu sets them.
    public static void Main(string[] args)
    {
        Load(int.Parse(args[0]), int.Parse(args[1]));
        Console.WriteLine(Screen());
        for (string line; manager != null && (line = Console.ReadLine()) != null;)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                Run(line.Trim());
            }
            catch (Exception e)
            {
                // Reflection wraps an exception thrown inside the called method, so the inner one
                // is printed to show the method's own message.
                Console.WriteLine("Cannot run '" + line + "': " + (e.InnerException ?? e).Message);
            }
            Console.WriteLine(Screen());
        }
        // Sends OnApplicationQuit to the behaviours still live and writes the prefs to their file.
        Application.Quit();
    }
}
