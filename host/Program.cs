using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--android": Application.platform = RuntimePlatform.Android; break;
                case "--obb" when i + 1 < args.Length: GooglePlayDownloader.ExpansionFolder = args[++i]; break;
                case "--data" when i + 1 < args.Length: Application.persistentDataPath = args[++i]; break;
                default: Console.WriteLine("options: [--android] [--obb DIR] [--data DIR]"); return;
            }
        }
        Scenes.RegisterAll();
        SceneManager.LoadScene(Scenes.Start);
        Commands.Frame();

        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        // At a terminal the game runs in real time between commands; piped input runs only by its commands.
        int takeTimeout = Console.IsInputRedirected ? Timeout.Infinite : 0;
        while (!Engine.QuitRequested)
        {
            if (lines.TryTake(out string line, takeTimeout))
            {
                if (!Commands.Run(line)) break;
            }
            else if (lines.IsCompleted) break;
            else Commands.Wait(Commands.FrameSeconds);
        }
    }
}
