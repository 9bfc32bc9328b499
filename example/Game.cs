/*
 * Gives the program and its tests a fresh engine state. Reset clears the engine loop, points
 * PERSISTENT_DATA_PATH at a new, uniquely named, empty temp directory, and then registers the
 * action asset and the three scenes. Frames steps the loop a given number of times.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft.Example
{
    /// <summary>
    /// What the host does for the program and its tests: a fresh engine state, the scenes registered, frames stepped.
    /// </summary>
    public static class Game
    {
        public static void Reset()
        {
            EngineLoop.Reset();
            string dataPath = Path.Combine(Path.GetTempPath(), "spacecraft-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
            Register();
        }

        public static void Register()
        {
            Controls.Build();
            SceneManager.RegisterScene("Intro", IntroScene.Build);
            SceneManager.RegisterScene(GameConfig.mainSceneName, MainScene.Build);
            SceneManager.RegisterScene(IntroScene.CutsceneName, IntroScene.BuildCutscene);
        }

        /// <summary>
        /// Each step advances a fixed delta, 1/60 s by default.
        /// </summary>
        public static void Frames(int count, float deltaSeconds = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                EngineLoop.Step(deltaSeconds);
            }
        }
    }
}
