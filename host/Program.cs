// The start: plays Unity's part for the game's scripts (registers the scenes, loads the first one, runs frames).
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("Host: the game's scenes are not registered yet.");
            return 0;
        }
    }
}
