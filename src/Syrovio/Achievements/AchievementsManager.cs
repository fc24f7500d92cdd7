using System.Collections.Generic;
using System.IO;

using Shared.Utils;
using SpyderSetupInfo;

namespace Syrovio.Achievements
{
    /// <summary>
    /// Holds the achievements, tells them when a game starts and finishes, and keeps
    /// the ones achieved in a file in the user's data folder.
    /// </summary>
    public class AchievementsManager
    {
        private static AchievementsManager instance = new AchievementsManager();

        private List<BaseAchievement> achievements = new List<BaseAchievement>();

        public event AchievementManagerDelegate GameStarted;
        public event AchievementManagerDelegate GameFinished;

        #region Properties
        public static AchievementsManager Instance
        {
            get { return instance; }
        }

        public bool AchievementsReady { get; private set; }

        /// <summary>
        /// The game that started or finished last
        /// </summary>
        public SyrovioGame.Game Game { get; private set; }

        private static string FileName
        {
            get { return Path.Combine(UserInfo.DataFolder, "Achievements.txt"); }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates the achievements and reads which are already achieved
        /// </summary>
        public void Load()
        {
            GameStarted = null;
            GameFinished = null;
            achievements = new List<BaseAchievement> { new EnemyKilled(this), new AcquirePowerUp(this),
                new FinishWith2Crabs(this), new FinishWitn1SecLeft(this), new Chapter3Completed(this) };

            List<string> achieved = new List<string>();
            if (File.Exists(FileName))
                achieved.AddRange(File.ReadAllLines(FileName));
            foreach (BaseAchievement achievement in achievements)
                achievement.IsAchieved = achieved.Contains(achievement.Type.ToString());

            AchievementsReady = true;
        }

        /// <summary>
        /// Writes the achieved achievements to the file
        /// </summary>
        public void Save()
        {
            List<string> achieved = new List<string>();
            foreach (BaseAchievement achievement in achievements)
            {
                if (achievement.IsAchieved)
                    achieved.Add(achievement.Type.ToString());
            }

            Directory.CreateDirectory(UserInfo.DataFolder);
            File.WriteAllLines(FileName, achieved);
        }

        public void NotifyGameStarting(SyrovioGame.Game game)
        {
            Game = game;
            if (GameStarted != null)
                GameStarted();
        }

        public void NotifyGameFinished(SyrovioGame.Game game)
        {
            Game = game;
            if (GameFinished != null)
                GameFinished();
        }
        #endregion
    }

    /// <summary>
    /// An achievement: it listens to the manager and to the game, and is achieved once
    /// </summary>
    public abstract class BaseAchievement
    {
        protected AchievementsManager manager;

        public bool IsAchieved { get; internal set; }

        public abstract AchievementType Type { get; }

        protected BaseAchievement(AchievementsManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Marks the achievement achieved and saves it
        /// </summary>
        public void Achieved()
        {
            IsAchieved = true;
            manager.Save();
            Log.WriteLine("Achievement unlocked: " + Type);
        }
    }
}
