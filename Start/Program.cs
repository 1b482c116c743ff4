// The start: logs in with the account named on the command line, then reads typed commands from
// standard input, one a line, until `quit` or the end of input (see README).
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
            if (!Commands.Run(line))
                break;
        }
        return 0;
    }
}
