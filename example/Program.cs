using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft.Example
{
    /// <summary>
    /// The host: registers the scenes built in code, loads the first one and runs the frame loop until the game quits or Ctrl-C.
    /// Its screen is the console: the texts shown, printed again whenever they change.
    /// </summary>
    public static class Program
    {
        static string _screen = "";

        public static void Main(string[] args)
        {
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; Application.Quit(); };
            EngineLoop.OnFrameEnd += PrintScreen;
            Game.Register();
            SceneManager.LoadScene("Intro");
            EngineLoop.Run();
        }

        static void PrintScreen()
        {
            string screen = string.Join(" | ", UnityEngine.Object.FindObjectsByType<TMP_Text>(FindObjectsSortMode.None)
                .Where(text => !string.IsNullOrWhiteSpace(text.text)).Select(text => text.text));
            if (screen != _screen)
            {
                _screen = screen;
                Console.WriteLine("[" + SceneManager.GetActiveScene().name + "] " + screen);
            }
        }
    }
}
