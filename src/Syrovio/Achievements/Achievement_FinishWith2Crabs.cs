/*
 * Unlocks its achievement when a game is won while at least two crab enemies remain listed in the
 * game's enemies manager. A game start hooks the in-game UI's win event unless the achievement is
 * already earned or no game exists, and a game finish unhooks it and clears the stored UI.
 */
using System;

using SpyderSetupInfo;

namespace Syrovio.Achievements
{
    public class FinishWith2Crabs : BaseAchievement
    {
        SyrovioGame.InGameUI inGameUI;

        #region Properties
        public override AchievementType Type
        {
            get { return AchievementType.FinishWith2Crabs; }
        }
        #endregion

        public FinishWith2Crabs(AchievementsManager manager)
            : base(manager)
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
            // Without a game there is no enemies manager to count, so the win is ignored.
            if(manager.Game == null)
                return;

            int numCrabs = 0;

            Logic.EnemiesManager enemies = manager.Game.EnemiesManager;
            // Counts crabs among every enemy index below NumEnemies at win time; for example,
            // enemies of types Crab, other, Crab give 2 and unlock.
            for(int i = 0; i < enemies.NumEnemies; ++i)
            {
                Logic.BaseEnemy enemy = enemies.GetEnemy(i);

                if (enemy.Type == EnemyType.Crab)
                    numCrabs++;
            }

            if(numCrabs >= 2)
            {
                Achieved();
            }
        }
    }
}
