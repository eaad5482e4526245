using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game on a fresh install and plays it through the example.</summary>
public abstract class Game : IDisposable
{
    static Game() => SampleScene.AddToBuild();

    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Printed = new StringWriter();

    protected Game(string culture = "en-US")
    {
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        SceneManager.LoadScene(0);
        PlayerLoop.Frame();
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Console.SetOut(Printed);
    }

    public void Dispose() => Console.SetOut(console);

    /// <summary>Runs frames until SampleScene has started.</summary>
    protected static void Open()
    {
        while (GameObject.Find("Map") == null) PlayerLoop.Frame();
        PlayerLoop.Frame();
    }

    protected static void Reload()
    {
        SceneManager.LoadScene("SampleScene");
        PlayerLoop.Frame();
        PlayerLoop.Frame();
    }

    /// <summary>Starts a run and steps aside until a block reaches the runner.</summary>
    protected static void Crash()
    {
        Do("click StartPanel/StartButton");
        Do("key LeftArrow 0.5");
        Until(() => !Manager._Manager.IsStart);
    }

    /// <summary>Runs frames until the condition holds, for 30 s at most.</summary>
    protected static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 30 * 80 && !condition(); i++) PlayerLoop.Frame();
        Assert.True(condition());
    }

    protected static string Do(string command) => Player.Do(command);
    protected static Transform UI(string path) => Manager._Manager.transform.Find(path);
    protected static string TextOf(string path) => UI(path).GetComponent<Text>().text;
    protected static bool Shown(string path) => UI(path).gameObject.activeInHierarchy;
    protected static T Get<T>(string path) => GameObject.Find(path).GetComponent<T>();
}
