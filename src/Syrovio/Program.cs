/*
 * Starts the game, runs its loop, and disposes it when the loop ends.
 */
namespace Syrovio
{
    public static class Program
    {
        /// <summary>
        /// Starts the game
        /// </summary>
        public static void Main()
        {
            using (Syrovio game = new Syrovio())
            {
                game.Run();
            }
        }
    }
}
