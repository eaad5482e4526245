/*
 * Runs the game from standard input, one command a line. Main sets UTF-8 output, points
 * PlayerPrefs at a file and calls Start, which registers the scenes, loads index 0 and calls
 * PlayerLoop.Frame once. Each later line goes to Do, and the text it returns is written out. Do
 * dispatches on the first word: wait, key and drag hand a duration to PlayerLoop.Run, and key and
 * drag set input state before that call and clear it after. Click and show read the live object
 * tree through Click and Show.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The player: loads build index 0, runs frames and takes one command a line.</summary>
public static class Player
{
    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        PlayerPrefs.UseFile("PlayerPrefs.txt");
        Start();
        // ReadLine returns null at end of input, which ends the loop; Do's results are written as
        // they are, so each carries its own line ending.
        string line;
        while ((line = Console.ReadLine()) != null) Console.Write(Do(line));
    }

    /// <summary>Builds the scene list and loads index 0.</summary>
    public static void Start()
    {
        SampleScene.AddToBuild();
        SceneManager.LoadScene(0);
        PlayerLoop.Frame();
    }

    /// <summary>
    /// Invariant culture keeps '.' as the decimal point, so "0.5" means the same on any locale;
    /// text that is not a number throws.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>Runs one command; returns what it prints.</summary>
    public static string Do(string command)
    {
        // An empty line has no first word, so FirstOrDefault gives null and the help text is
        // returned.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "wait":
                PlayerLoop.Run(Number(words[1]));
                return "";
            case "key":
                var key = Enum.Parse<KeyCode>(words[1]);
                Input.SetKey(key, true);
                PlayerLoop.Run(Number(words[2]));
                Input.SetKey(key, false);
                return "";
            case "drag":
                Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(Number(words[1]), Number(words[2])) });
                PlayerLoop.Run(Number(words[3]));
                Input.SetTouches(new Touch { phase = TouchPhase.Ended });
                PlayerLoop.Frame();
                Input.SetTouches();
                return "";
            case "click":
                return Click(command.Substring(command.IndexOf(' ') + 1).Trim());
            case "pause":
            case "resume":
                foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>()) go.SendMessage("OnApplicationPause", words[0] == "pause");
                return "";
            case "show":
                return Show();
            default:
                return "commands: wait S | key NAME S | drag DX DY S | click PATH | pause | resume | show\n";
        }
    }

    /// <summary>Presses the UI object at this path under the canvas.</summary>
    static string Click(string path)
    {
        // Only a root named Canvas counts, so the hole's child object named Canvas is never used;
        // the path is then looked up below it, e.g. "StartPanel/StartButton".
        var canvas = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "Canvas" && t.parent == null);
        var target = canvas?.Find(path);
        if (target == null || !target.gameObject.activeInHierarchy) return "click: " + path + " is not shown\n";
        foreach (var handler in target.gameObject.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(new PointerEventData());
        var button = target.GetComponent<Button>();
        if (button != null && button.enabled) button.onClick.Invoke();
        PlayerLoop.Frame();
        return "";
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>The screen: every shown text, and every shown image that is not full.</summary>
    public static string Show()
    {
        var screen = new StringBuilder();
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>()) screen.AppendLine(PathOf(text.transform) + ": " + text.text);
        foreach (var text in UnityEngine.Object.FindObjectsOfType<TextMesh>()) screen.AppendLine(PathOf(text.transform) + ": " + text.text);
        // Images at full fill are left out; a fill of 0.5 prints as "fill 0.50".
        foreach (var image in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.fillAmount < 1))
            screen.AppendLine(PathOf(image.transform) + ": fill " + image.fillAmount.ToString("F2", CultureInfo.InvariantCulture));
        return screen.ToString();
    }
}
