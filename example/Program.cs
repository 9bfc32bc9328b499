using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft.Example
{
    /// <summary>
    /// The host: registers the scenes built in code, loads the first one and runs the frame loop until the game quits or Ctrl-C.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; Application.Quit(); };
            Game.Register();
            SceneManager.LoadScene("Intro");
            EngineLoop.Run();
        }
    }
}
