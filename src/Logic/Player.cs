using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Logic
{
    public delegate void PlayerDelegate(object sender);

    /// <summary>
    /// The player's LightFish: where it is, the thread it leaves behind in open water,
    /// its lives, score and score multiplier.
    /// </summary>
    public class Player
    {
        public const int StartLives = 3;

        public Point Position;
        /// <summary>
        /// The cell of claimed ground the LightFish left to start its thread
        /// </summary>
        public Point ThreadStart;
        public List<Point> Thread = new List<Point>();
        public int Lives = StartLives;
        public int LivesLost;
        public int Score;
        public int Multiplier = 1;
        public float InvulnerableTime;

        public event PlayerDelegate PlayerKillsEnemyEvent;
        public event PlayerDelegate PlayerAcquiredPowerUpEvent;

        public Player(Point position)
        {
            Position = position;
        }

        /// <summary>
        /// The player killed an enemy: the score multiplier grows by one
        /// </summary>
        public void KillEnemy()
        {
            Multiplier++;
            if (PlayerKillsEnemyEvent != null)
                PlayerKillsEnemyEvent(this);
        }

        public void AcquirePowerUp()
        {
            if (PlayerAcquiredPowerUpEvent != null)
                PlayerAcquiredPowerUpEvent(this);
        }
    }

    /// <summary>
    /// The players of a game
    /// </summary>
    public class PlayerManager
    {
        private List<Player> players = new List<Player>();

        public void AddPlayer(Player player)
        {
            players.Add(player);
        }

        public Player GetPlayer(int index)
        {
            return players[index];
        }
    }
}
