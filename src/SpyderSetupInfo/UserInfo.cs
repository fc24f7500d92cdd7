using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using Shared.Input;

namespace SpyderSetupInfo
{
    /// <summary>
    /// The options a user chooses on the options screen
    /// </summary>
    public class UserOptions
    {
        public int FXVolume = 50;
        public int MusicVolume = 50;
        public TipsShowingOptions TipsShowing = TipsShowingOptions.WhileRelevant;
        public GameDifficulty Difficulty = GameDifficulty.Medium;
    }

    /// <summary>
    /// The best scores and ratings of a user on one level, for each game type
    /// </summary>
    public class LevelUserRecords
    {
        public int BestScoreNormal;
        public int BestScoreTimeTrial;
        public int BestScoreCoop;
        public GameRating RatingNormal;
        public GameRating RatingTimeTrial;
        public GameRating RatingCoop;

        public int GetBestScore(GameType gameType)
        {
            switch (gameType)
            {
                case GameType.TimeTrial: return BestScoreTimeTrial;
                case GameType.Coop: return BestScoreCoop;
                default: return BestScoreNormal;
            }
        }

        /// <summary>
        /// Keeps the score and the rating of a game where they are better than the records
        /// </summary>
        public void RecordResult(GameType gameType, int score, GameRating rating)
        {
            switch (gameType)
            {
                case GameType.TimeTrial:
                    BestScoreTimeTrial = Math.Max(BestScoreTimeTrial, score);
                    RatingTimeTrial = (GameRating)Math.Max((int)RatingTimeTrial, (int)rating);
                    break;
                case GameType.Coop:
                    BestScoreCoop = Math.Max(BestScoreCoop, score);
                    RatingCoop = (GameRating)Math.Max((int)RatingCoop, (int)rating);
                    break;
                default:
                    BestScoreNormal = Math.Max(BestScoreNormal, score);
                    RatingNormal = (GameRating)Math.Max((int)RatingNormal, (int)rating);
                    break;
            }
        }
    }

    /// <summary>
    /// A user of the game: its options and its records on each game level, kept in a file
    /// named after the user in the user's data folder.
    /// </summary>
    public class UserInfo
    {
        public string Name;
        [XmlIgnore]
        public InputType InputType;
        public UserOptions Options = new UserOptions();
        public List<LevelUserRecords> LevelRecords = new List<LevelUserRecords>();

        /// <summary>
        /// The folder of the game's files for the user that runs it
        /// </summary>
        public static string DataFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Syrovio");
            }
        }

        private string FileName
        {
            get { return Path.Combine(DataFolder, Name + ".xml"); }
        }

        /// <summary>
        /// Used when the user data is read from its file
        /// </summary>
        public UserInfo()
            : this(InputType.Keyboard)
        {
        }

        public UserInfo(InputType inputType)
        {
            this.InputType = inputType;
        }

        #region Public Methods
        /// <summary>
        /// Reads the user's options and records; a new user gets the defaults.
        /// There is a record for each game level.
        /// </summary>
        public void LoadUserData()
        {
            Options = new UserOptions();
            LevelRecords = new List<LevelUserRecords>();

            if (File.Exists(FileName))
            {
                using (Stream stream = File.OpenRead(FileName))
                {
                    UserInfo saved = (UserInfo)new XmlSerializer(typeof(UserInfo)).Deserialize(stream);
                    Options = saved.Options;
                    LevelRecords = saved.LevelRecords;
                }
            }

            while (LevelRecords.Count < LevelManager.Instance.TotalGameLevels)
                LevelRecords.Add(new LevelUserRecords());
        }

        public void SaveUserData()
        {
            Directory.CreateDirectory(DataFolder);
            using (Stream stream = File.Create(FileName))
            {
                new XmlSerializer(typeof(UserInfo)).Serialize(stream, this);
            }
        }

        public void SaveOptions()
        {
            SaveUserData();
        }

        /// <summary>
        /// The user's records on the level of that name, or null
        /// </summary>
        public LevelUserRecords GetLevelInfo(string levelName)
        {
            int index = LevelManager.Instance.GameLevels.IndexOf(LevelManager.Instance.GetLevel(levelName));
            if (index < 0 || index >= LevelRecords.Count)
                return null;
            return LevelRecords[index];
        }

        /// <summary>
        /// The first level is always unlocked; any other once the level before it has a best score
        /// </summary>
        public bool IsLevelUnlocked(string levelName, GameType gameType)
        {
            int index = LevelManager.Instance.GameLevels.IndexOf(LevelManager.Instance.GetLevel(levelName));
            if (index <= 0)
                return index == 0;
            return LevelRecords[index - 1].GetBestScore(gameType) > 0;
        }
        #endregion
    }
}
