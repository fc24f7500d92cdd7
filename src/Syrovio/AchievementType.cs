/*
 * Declares the achievement kinds and the delegate shapes used to signal them; each achievement
 * class reports one AchievementType, and the manager's GameStarted and GameFinished events use the
 * parameterless AchievementManagerDelegate.
 */
using System.Xml.Serialization;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;



using Syrovio.Achievements;



namespace Syrovio
{
    #region Enums
    public enum AchievementType
    {
        ScreenCleared = 0,
        ScreenClearedTimeTrial,
        AllStarsInScreen,
        EnemyKilled,
        AcquirePowerUp,
        NoLivesLost,
        Chapter1Completed,
        Chapter2Completed,
        Chapter3Completed,
        Chapter4Completed,
        GameCompletedNormal,
        GameCompletedTimeTrial,
        AllStarsGameNormal,
        AllStarsGameTimeTrial,
        FinishWith5Enemies,
        FinishWitn1SecLeft,
        KillEnemyInIce,
        FinishWith2Crabs,

        /// <summary>
        /// Takes the value 18, one past FinishWith2Crabs, so it counts the kinds above as long as
        /// they keep their implicit order.
        /// </summary>
        NumAchievements
    }
    #endregion

    #region Delegates
    public delegate void AchievementManagerDelegate();
    #endregion

    namespace Achievements
    {
        #region Delegates
        public delegate void AchievementDelegate(BaseAchievement achievement);
        #endregion
    }
}
