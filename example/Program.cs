// The start: reads a player's commands from standard input, one a line, and exits at the end of input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        // The phone's platform: UNITY_PLATFORM names it (IPhonePlayer, say), else Android.
        Application.platform = Enum.Parse<RuntimePlatform>(Environment.GetEnvironmentVariable("UNITY_PLATFORM") ?? "Android");
        var host = new Host();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.Write(host.Run(line));
        }
    }
}
