/*
 * Unlocks its achievement the first time player 0 acquires a power-up. The constructor hooks the
 * manager's game start and finish events. A game start subscribes to that player's power-up event,
 * and the finish removes the handler and clears the reference, so each game session gets a fresh
 * subscription.
 */
using System;

using Logic;

namespace Syrovio.Achievements
{
    public class AcquirePowerUp : BaseAchievement
    {
        Player player;
        
        #region Properties
        public override AchievementType Type
        {
            get { return AchievementType.AcquirePowerUp; }
        }
        #endregion

        public AcquirePowerUp(AchievementsManager manager) : base(manager)
        {
            manager.GameStarted += new AchievementManagerDelegate(OnGameStarted);
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
        }

        public void OnGameStarted()
        {
            // Skipping here when already achieved or with no game leaves player null, which makes
            // the finish handler do nothing.
            if(IsAchieved || manager.Game == null)
            {
                player = null;
                return;
            }

            player = manager.Game.PlayerManager.GetPlayer(0);
            player.PlayerAcquiredPowerUpEvent += new PlayerDelegate(OnPlayerAcquiredPowerUp);
        }

        public void OnGameFinished()
        {
            if(player != null)
                player.PlayerAcquiredPowerUpEvent -= new PlayerDelegate(OnPlayerAcquiredPowerUp);
                
            player = null;
        }

        public void OnPlayerAcquiredPowerUp(object sender)
        {
            if(IsAchieved)
                return;

            Achieved();
        }
    }
}
