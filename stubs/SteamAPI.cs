// Stand-in for the Steam client's API: it answers as a running Steam client that has no callbacks to run.
namespace SpyderSteamAPI
{
    public static class SteamAPI
    {
        /// <summary>
        /// 1 when the Steam client is running
        /// </summary>
        public static int IsSteamRunning()
        {
            return 1;
        }

        /// <summary>
        /// Runs the callbacks the client has queued: there are none
        /// </summary>
        public static void RunCallbacks()
        {
        }
    }
}
