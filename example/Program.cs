// The game's start (the Unity player's part): boots the game, then reads commands one a line from the script
// named by the first argument, else from standard input (see example/Start.cs for the list), echoing each as "> line".
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        Start.Setup();
        TextReader reader = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            if (!Start.Command(line))
            {
                return;
            }
        }
        Start.Command("quit");
    }
}
