using System;
using System.IO;

using SpyderSetupInfo;

namespace Graphics
{
    public enum GraphicsDetail
    {
        Low = 0,
        Medium,
        High
    }

    /// <summary>
    /// The graphics settings of the options screen, kept in the user's data folder.
    /// The game applies the resolution and the full screen mode when it starts.
    /// </summary>
    public static class GraphicsSettings
    {
        public static GraphicsDetail GraphicsDetailLevel = GraphicsDetail.High;
        public static int ScreenResolutionX = 1280;
        public static int ScreenResolutionY = 720;
        public static bool Fullscreen = false;

        private static string FileName
        {
            get { return Path.Combine(UserInfo.DataFolder, "GraphicsSettings.txt"); }
        }

        /// <summary>
        /// Reads the saved settings; 1280x720 windowed when nothing is saved
        /// </summary>
        public static void LoadGraphicsSettings()
        {
            GraphicsDetailLevel = GraphicsDetail.High;
            ScreenResolutionX = 1280;
            ScreenResolutionY = 720;
            Fullscreen = false;

            if (!File.Exists(FileName))
                return;

            string[] lines = File.ReadAllLines(FileName);
            GraphicsDetailLevel = (GraphicsDetail)Enum.Parse(typeof(GraphicsDetail), lines[0]);
            ScreenResolutionX = int.Parse(lines[1]);
            ScreenResolutionY = int.Parse(lines[2]);
            Fullscreen = bool.Parse(lines[3]);
        }

        public static void SaveGraphicsSettings()
        {
            Directory.CreateDirectory(UserInfo.DataFolder);
            File.WriteAllLines(FileName, new string[] { GraphicsDetailLevel.ToString(),
                ScreenResolutionX.ToString(), ScreenResolutionY.ToString(), Fullscreen.ToString() });
        }
    }
}
