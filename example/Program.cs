using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Example
{
    /// <summary>The example host: does the engine's part, builds the scene and plays typed commands.</summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The screen's texts are printed as UTF-8 whatever the machine's locale, so every shipped language shows.
            Console.OutputEncoding = new UTF8Encoding(false);
            Scene.Build(args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "save"));
            EngineLoop.Advance(0.1f);
            Console.Write(Player.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string screen = Player.Do(line);
                if (screen == null)
                {
                    return;
                }
                Console.Write(screen);
            }
            EngineLoop.SendQuit();
        }
    }
}
