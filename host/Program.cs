// Starts the game as the Unity player does, then plays the commands read from standard input (see
// Commands.cs), one a line, printing the log as it goes. End of input ends the run.
// Usage: dotnet run --project host [-- --scene N]
// Settings are the stand-ins' environment variables: GAME_DATA_PATH (save folder, default
// ./savedata), FB_ACCOUNT (the Facebook account "id|name|friendId:Name,...|perm1,perm2"),
// WEB_HOSTS (score server address, e.g. "scores.example:8080=127.0.0.1:5055"), GC_USER, and the
// host's GAME_PLATFORM (a RuntimePlatform name: IPhonePlayer plays as on iOS, on Game Center).
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        int scene = args.Length == 2 && args[0] == "--scene" ? int.Parse(args[1]) : 0;
        Application.platform = Enum.Parse<RuntimePlatform>(Environment.GetEnvironmentVariable("GAME_PLATFORM") ?? "LinuxPlayer");
        HostApp.Start(scene);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                HostApp.Do(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("Command failed: " + e);
            }
        }
    }
}
