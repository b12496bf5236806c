// The host's part of Unity for the scripts in src/Assets: builds SampleScene in code with the stand-in in stubs/,
// calls Start and then Update once a frame, and passes typed keys and clicks, printing what the screen shows after each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Keeps one game's objects in static fields that each Build overwrites, so only one Run can play
/// at a time.
/// </summary>
public static class Host
{
    // each button by name: the panel that must be shown for it to be seen (or none), and what its onClick calls
    static readonly Dictionary<string, (Button button, GameObject panel, Action onClick)> buttons = new();
    static AISensor sensor;
    static Timer timer;
    static NavMeshAgent agent;
    static Transform view;
    /// <summary>
    /// Cleared through Application.quit; once it is false, Run stops reading and printing, and a
    /// click runs no further frame.
    /// </summary>
    static bool running;

    public static void Main() => Run(Console.In, Console.Out);

    public static void Run(TextReader input, TextWriter output)
    {
        // Both hooks must be in place before LoadScene, which calls build at once; a hook left
        // unset would throw.
        SceneManager.build = Build;
        Application.quit = () => running = false;
        running = true;
        SceneManager.LoadScene("SampleScene");
        // One Update runs before the first screen, so that screen already shows what scripts write
        // each frame, such as the clock at 01:59.
        Frame();
        output.WriteLine(Screen());
        string line;
        while (running && (line = input.ReadLine()) != null)
        {
            // Splitting into at most two parts keeps everything after the first space as one
            // argument; an empty line gives one empty word and so the help text.
            string error = Command(line.Trim().Split(' ', 2));
            if (running) output.WriteLine(error ?? Screen());
        }
    }

    static string Command(string[] words)
    {
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            // The when clause guards both words, so an unknown key falls to the help text; the key
            // stays in its set for one frame only, since Frame clears both sets after Update.
            case "press" or "release" when Enum.TryParse(arg, out KeyCode key):
                (words[0] == "press" ? Input.down : Input.up).Add(key);
                Frame();
                return null;
            // A missing, non-numeric or negative count gives the help text; wait 0 runs no frame
            // but still prints the screen.
            case "wait" when int.TryParse(arg, out int frames) && frames >= 0:
                for (int i = 0; i < frames; i++) Frame();
                return null;
            // A button is clickable only when it is registered, its panel is active (no panel, as
            // for StopMusic, means always shown) and it is interactable; the stored action is then
            // called directly.
            case "click" when buttons.TryGetValue(arg, out var b) && (b.panel == null || b.panel.activeSelf) && b.button.interactable:
                b.onClick();
                if (running) Frame();
                return null;
            case "click":
                return arg + " can't be clicked now\n";
            default:
                return "commands: press E|F, release E|F, wait FRAMES, click BUTTON\n";
        }
    }

    static void Frame()
    {
        Call("Update");
        Input.down.Clear();
        Input.up.Clear();
    }

    // calls the named method of every enabled component on an active object, as Unity calls Start and Update by name
    static void Call(string method)
    {
        // ToList copies the scene, so a reload or a new object during an Update does not break the
        // loop. The active and enabled checks are still made lazily for each object, which skips
        // one switched off earlier in the same pass. Transform and Collider are not Behaviours and
        // get no calls.
        foreach (var component in GameObject.scene.ToList().Where(o => o.activeSelf).SelectMany(o => o.components))
            if (component is Behaviour { enabled: true })
                component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
    }

    static GameObject Make(string name, string tag, Vector3 position = default)
    {
        var made = new GameObject(name) { tag = tag };
        made.transform.position = position;
        return made;
    }

    // what the inspector sets in a script's private [SerializeField]
    static void Set(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);

    static Button MakeButton(string name, string tag, GameObject panel, Action onClick)
    {
        var made = Make(name, tag);
        made.AddComponent<Image>();
        var button = made.AddComponent<Button>();
        buttons[name] = (button, panel, onClick);
        return button;
    }

    static void Build(string sceneName)
    {
        buttons.Clear();
        var player = Make("Player", "Player", new Vector3(0, 1, 0));
        var head = Make("Head", "Untagged", new Vector3(0, 1.6f, 0));
        var camera = Make("Camera", "MainCamera", new Vector3(0, 3, -5)).AddComponent<MoveCamera>();
        camera.cameraPosition = head.transform;
        view = camera.transform;

        var detect = Make("DetectBar", "Detect").AddComponent<Image>();
        Make("PeekImage", "Pikabu").AddComponent<Image>();
        Make("FillPanel", "FillPanel").AddComponent<Image>();
        Make("LookCount", "LookCount").AddComponent<TextMeshProUGUI>();
        Make("PointText", "PointText").AddComponent<TextMeshProUGUI>();
        Make("GameMusic", "GameMusic").AddComponent<AudioSource>();
        var gameOver = Make("GameOver", "GameOver");
        gameOver.SetActive(false);

        timer = Make("Timer", "Untagged").AddComponent<Timer>();
        timer.timeValue = 120;
        timer.timeText = Make("TimeText", "Untagged").AddComponent<TextMeshProUGUI>();
        timer.gameOver = gameOver;

        // the teacher sits 4 in front of the player, looking 120 degrees away; each peek turns it halfway toward the player
        var watcher = Make("Watcher", "Watcher", new Vector3(0, 1, 4));
        watcher.transform.rotation = Quaternion.Euler(0, 60, 0);
        sensor = watcher.AddComponent<AISensor>();
        sensor.detectBar = detect;
        sensor.gameOver = gameOver;
        Set(sensor, "playerObject", player);
        Set(sensor, "strength", 30f);

        MakeButton("Restart", "Untagged", gameOver, sensor.Restart);
        MakeButton("Quit", "Untagged", gameOver, sensor.Quit);
        MakeButton("StopMusic", "Untagged", null, sensor.StopMusic);
        // The correct answer of question n has index n % 3, giving Q1B, Q2C, Q3A, Q4B and so on;
        // the other two get the WrongAnswers tag.
        for (int n = 1; n <= 10; n++)
        {
            var panel = Make("Question" + n, "QuestionPanel");
            for (int i = 0; i < 3; i++)
            {
                // Declared first so the lambda captures this iteration's own variable, which holds
                // the new button by the time it is clicked.
                Button button = null;
                button = MakeButton($"Q{n}{"ABC"[i]}", i == n % 3 ? "CorrectAnswerButton" + n : "WrongAnswers" + n, panel, () => sensor.TurnButtonToGreen(button));
            }
        }

        var ground = Make("Ground", "Untagged", new Vector3(0, -1, 0));
        // Layer 8 matches the patrol's mask below; the 60 by 2 by 60 box centred at y -1 has its
        // top at y 0 and spans x and z from -30 to 30.
        ground.layer = 8;
        ground.AddComponent<Collider>().size = new Vector3(60, 2, 60);
        var enemy = Make("Enemy", "Untagged", new Vector3(20, 1, 20));
        agent = enemy.AddComponent<NavMeshAgent>();
        var patrol = enemy.AddComponent<enemyAIPatrol>();
        Set(patrol, "range", 15f);
        Set(patrol, "groundLayer", (LayerMask)(1 << 8));

        // Start runs after every object exists, so a script's Start can reach any object of the
        // scene.
        Call("Start");
    }

    static string Screen()
    {
        string Shown(bool shown) => shown ? "shown" : "hidden";
        // Colour is checked before interactable, so an answered button shows green or red rather
        // than closed.
        string Mark(Button b) => b.GetComponent<Image>().color == Color.green ? "(green)" : b.GetComponent<Image>().color == Color.red ? "(red)" : b.interactable ? "" : "(closed)";
        var screen = $"{timer.timeText.text} | {sensor.pointText.text} | {sensor.LookCount.text} | detection bar {sensor.detectionBar.fillAmount * 100:0}%\n"
            + $"peek image {Shown(sensor.pikabu.enabled)} | answer sheet {Shown(sensor.fillPanel.enabled)} | game over {Shown(sensor.gameOver.activeSelf)} | music {(sensor.gameMusic.enabled ? "playing" : "stopped")}\n"
            + $"enemy at {agent.transform.position} heading to {agent.destination?.ToString() ?? "nowhere"} | camera at {view.position}\n";
        foreach (var panel in sensor.questionPanels.Where(p => p.activeSelf))
            screen += panel.name + ": " + string.Join(" ", buttons.Where(b => b.Value.panel == panel).Select(b => b.Key + Mark(b.Value.button))) + "\n";
        return screen;
    }
}
