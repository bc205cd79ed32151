using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
    // Each test builds the start's scene afresh on an empty save folder and steps the engine.
    public abstract class GameTest
    {
        protected readonly string SaveFolder;

        protected GameTest()
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveFolder);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
            StartAgain();
        }

        // Builds the scene again on the same save folder, as a second run of the program would.
        protected void StartAgain()
        {
            PlayerPrefs.Reload();
            Scene.Build();
            Wait(200);
        }

        protected static void Wait(int frames) => Program.Wait(frames);
        protected static void Run(params string[] lines) { foreach (var line in lines) Program.Run(line); }
        protected static Game TheGame => Game.GetGame();
        protected static MenuManager Menu => Game.GetGame().GetMenu();
        protected string SavedFile => File.ReadAllText(Path.Combine(SaveFolder, "playerprefs.txt"));
    }
}
