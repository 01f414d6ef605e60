using System;

// The start: does the engine's part for the first scene (see README.md).
public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("host: the player's scripts are not in the build yet (src/NotYetBuilt.props)");
        return 0;
    }
}
