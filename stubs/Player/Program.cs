// Stand-in for Unity's player: reads one command a line from standard input and prints what the game shows.
using System;

namespace UnityPlayer
{
    internal static class Program
    {
        private static void Main()
        {
            Player player = new Player();
            Console.WriteLine(player.Start());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.WriteLine(player.Execute(line));
            }
            player.Quit();
        }
    }
}
