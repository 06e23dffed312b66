using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays on a fresh engine with the host's scenes, a data folder of its own (settings, profile, save)
/// and the game's printed output captured.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly TextWriter _console = Console.Out;
    protected readonly StringWriter Output = new StringWriter();
    protected readonly string DataFolder = Directory.CreateTempSubdirectory("game-test").FullName;

    protected GameTest()
    {
        Engine.Reset();
        typeof(Settings).GetField("_data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Application.persistentDataPath = DataFolder;
        Application.platform = RuntimePlatform.LinuxPlayer;
        GooglePlayDownloader.ExpansionFolder = null;
        UnityEngine.Random.InitState(1);
        Console.SetOut(Output);
        Scenes.RegisterAll();
    }

    /// <summary>Typed host commands, as a player gives them.</summary>
    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Commands.Run(command);
        }
    }

    /// <summary>The lines that the typed `show` prints.</summary>
    protected string[] Show()
    {
        int from = Output.GetStringBuilder().Length;
        Commands.Run("show");
        return Output.ToString().Substring(from).Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>Runs that much game time in frames, without waiting for the wall clock.</summary>
    protected static void Play(float seconds)
    {
        for (float t = 0; t < seconds; t += Commands.FrameSeconds)
        {
            Commands.Frame();
        }
    }

    /// <summary>Loads a scene directly and runs its first frames.</summary>
    protected void Load(string scene, int frames = 2)
    {
        SceneManager.LoadScene(scene);
        for (int i = 0; i < frames; i++)
        {
            Commands.Frame();
        }
    }

    protected static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    protected static object Field(object target, string name)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return field.GetValue(target);
            }
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        Engine.Reset();
        Directory.Delete(DataFolder, true);
    }
}
