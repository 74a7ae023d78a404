// Starts a scene of the game on the engine stand-in and plays it from typed commands.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        Scene scene = args.Length != 1 ? null : args[0] == "cheap" ? Scene.Cheap() : args[0] == "better" ? Scene.Better() : null;
        if (scene == null)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- cheap|better");
            return 2;
        }
        Console.Write(scene.Screen());
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            Console.Write(scene.Command(line));
        }
        return 0;
    }
}
