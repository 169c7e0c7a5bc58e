/*
 * The start: does Unity's part for the project's scripts. It registers the scenes by build index,
 * loads scene 0 (the menu, whose first object carries the licence check) and runs the player loop
 * in real time until Application.Quit. Keys typed in the terminal reach Input for one frame.
 */
using System;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Register();
            Engine.LoadScene(0);
            Engine.Run(ReadConsoleKeys);
            return 0;
        }

        static void ReadConsoleKeys()
        {
            if (Console.IsInputRedirected) return;
            while (Console.KeyAvailable)
            {
                ConsoleKeyInfo info = Console.ReadKey(true);
                if (Enum.TryParse(info.Key.ToString(), out KeyCode key)) Input.Tap(key);
                else if (info.Key == ConsoleKey.Enter) Input.Tap(KeyCode.Return);
                else if (info.Key == ConsoleKey.UpArrow) Input.Tap(KeyCode.UpArrow);
                else if (info.Key == ConsoleKey.DownArrow) Input.Tap(KeyCode.DownArrow);
            }
        }
    }
}
