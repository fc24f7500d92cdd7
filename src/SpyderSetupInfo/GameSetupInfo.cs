using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Shared.Input;

namespace SpyderSetupInfo
{
    #region Enums
    public enum GameType
    {
        Adventure = 0,
        TimeTrial,
        Coop
    }

    public enum GameRating
    {
        NotRated = 0,
        D,
        C,
        B,
        A
    }

    /// <summary>
    /// The screen the frontend opens when it is activated
    /// </summary>
    public enum ScreenAfterGame
    {
        COMPANY_LOGO = 0,
        INITIAL_SCREEN,
        MAIN_MENU_SCREEN,
        LEVEL_SELECT
    }

    public enum TipsShowingOptions
    {
        Never = 0,
        WhileRelevant,
        Always
    }

    public enum GameDifficulty
    {
        Easy = 0,
        Medium,
        Hard
    }

    public enum EnemyType
    {
        Crab = 0,
        Jellyfish,
        Urchin,
        Eel
    }
    #endregion

    /// <summary>
    /// What the game states share: the devices, the level to play and the user
    /// </summary>
    public class GameSetupInfo
    {
        public GraphicsDevice Graphics;
        public ContentManager Content;
        public SpriteBatch Drawer;
        public InputManager InputManager;
        public int RenderTargetWidth;
        public int RenderTargetHeight;
        public int NumPlayers;
        public string LevelName;
        public int LevelSet;
        public GameType GameType;
        public UserInfo User;
        public PlayerSetupInfo PlayerSetupInfo;
        public GameFinishedInfo GameFinishedInfo = new GameFinishedInfo();

        /// <summary>
        /// The level that LevelName names
        /// </summary>
        public LevelDesc Level
        {
            get { return LevelManager.Instance.GetLevel(LevelName); }
        }
    }

    /// <summary>
    /// What the game tells the frontend when it finishes
    /// </summary>
    public class GameFinishedInfo
    {
        public ScreenAfterGame ScreenAfterGame = ScreenAfterGame.COMPANY_LOGO;
    }

    /// <summary>
    /// How a player plays
    /// </summary>
    public class PlayerSetupInfo
    {
        public InputType InputType;

        /// <summary>
        /// The player setup the game starts with
        /// </summary>
        public static PlayerSetupInfo LoadPlayerInfo()
        {
            PlayerSetupInfo info = new PlayerSetupInfo();
            info.InputType = InputType.Keyboard;
            return info;
        }
    }

    public static class GameConstants
    {
        /// <summary>
        /// Which of the three stars a rating fills: A three, B two, C one
        /// </summary>
        public static bool[] ConvertRatingToStars(GameRating rating)
        {
            int stars = rating > GameRating.D ? rating - GameRating.D : 0;
            return new bool[] { stars > 0, stars > 1, stars > 2 };
        }
    }
}
