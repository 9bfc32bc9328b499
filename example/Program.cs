using System;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft.Example
{
    /// <summary>
    /// The host: registers the scenes built in code, loads the first one (or the scene named as the argument) and runs the frame
    /// loop until the game quits or Ctrl-C. Its screen is the console: the texts shown, printed again whenever they change. The
    /// player's acts are the lines typed (see <see cref="Acts"/>).
    /// </summary>
    public static class Program
    {
        static string _screen = "";

        public static void Main(string[] args)
        {
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; Application.Quit(); };
            EngineLoop.OnFrameEnd += PrintScreen;
            Game.Register();
            new Thread(() =>
            {
                for (string line; (line = Console.ReadLine()) != null;)
                {
                    Acts.Add(line);
                }
            }) { IsBackground = true }.Start();
            SceneManager.LoadScene(args.Length > 0 ? args[0] : "Intro");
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
