// The start: builds the scene, then plays the user and the devices from commands on standard
// input, one a line, until the input ends or the program quits.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        Scene.Build();
        Commands.Run("frames 1");
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            string output = Commands.Run(line);
            if (output != "")
            {
                Console.WriteLine(output);
            }
        }
    }
}
