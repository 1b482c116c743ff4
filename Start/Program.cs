// The start: logs in with the account named on the command line, then reads typed commands from
// standard input, one a line, until `quit`, the end of input or the game quitting (see README).
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        string account = args.Length > 0 ? args[0] : "tester";
        Scenes.Login(account);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Commands.Run(line) || UnityEngine.Application.isQuitting)
                break; // quit typed, or the game quit
        }
        return 0;
    }
}
