using System;

namespace Shared.Utils
{
    /// <summary>
    /// Writes the game's log lines to the console
    /// </summary>
    public static class Log
    {
        public static void WriteLine(string line)
        {
            Console.WriteLine(line);
        }
    }
}
