/*
 * Unlocks its achievement on the first enemy kill by player 0. It subscribes to that player's kill
 * event when a game starts and unsubscribes at game finish, so handlers do not pile up across
 * sessions.
 */
using System;

using Logic;

namespace Syrovio.Achievements
{
    public class EnemyKilled : BaseAchievement
    {
        Player player;

        #region Properties
        public override AchievementType Type
        {
            get { return AchievementType.EnemyKilled; }
        }
        #endregion

        public EnemyKilled(AchievementsManager manager) : base(manager)
        {
            manager.GameStarted += new AchievementManagerDelegate(OnGameStarted);
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
        }

        public void OnGameStarted()
        {
            if(IsAchieved || manager.Game == null)
            {
                player = null;
                return;
            }

            player = manager.Game.PlayerManager.GetPlayer(0);
            player.PlayerKillsEnemyEvent += new PlayerDelegate(OnPlayerKillsEnemy);
        }

        public void OnGameFinished()
        {
            if(player != null)
                player.PlayerKillsEnemyEvent -= new PlayerDelegate(OnPlayerKillsEnemy);
                
            player = null;
        }

        /// <summary>
        /// This check stops a second Achieved call if several kills arrive before the game ends and
        /// the handler is removed.
        /// </summary>
        public void OnPlayerKillsEnemy(object sender)
        {
            if(IsAchieved)
                return;

            Achieved();
        }
    }
}
