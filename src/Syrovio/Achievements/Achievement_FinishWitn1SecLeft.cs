/*
 * Unlocks its achievement when a time trial game is won with under 1.5 seconds left. A game start
 * subscribes to the in-game UI's win event and a game finish removes it. The win handler reads the
 * game type and time left at the moment of winning.
 */
using SpyderSetupInfo;

namespace Syrovio.Achievements
{
    public class FinishWitn1SecLeft : BaseAchievement
    {
        SyrovioGame.InGameUI inGameUI;

        #region Properties
        public override AchievementType Type
        {
            get { return AchievementType.FinishWitn1SecLeft; }
        }
        #endregion

        public FinishWitn1SecLeft(AchievementsManager manager) : base(manager)
        {
            manager.GameStarted += new AchievementManagerDelegate(OnGameStarted);
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
        }

        public void OnGameStarted()
        {
            if(IsAchieved || manager.Game == null)
            {
                inGameUI = null;
                return;
            }
            
            inGameUI = manager.Game.InGameUI;
            inGameUI.WinGameEvent += new SyrovioGame.InGameUIDelegate(OnWinGame);
        }

        public void OnGameFinished()
        {
            if(inGameUI != null)
            {
                inGameUI.WinGameEvent -= new SyrovioGame.InGameUIDelegate(OnWinGame);
            }

            inGameUI = null;
        }

        public void OnWinGame(object sender)
        {
            if(IsAchieved || manager.Game == null)
                return;

            // Both conditions must hold: a time trial won with 1.2 seconds left unlocks, while 1.5
            // seconds left or any normal game does not.
            if(manager.Game.GameType == GameType.TimeTrial && manager.Game.TimeLeft < 1.5f)
            {
                Achieved();
            }
        }
    }
}
