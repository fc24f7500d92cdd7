using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Logic;
using SpyderSetupInfo;

namespace SyrovioGame
{
    #region Enums
    /// <summary>
    /// The kinds of cell of the pond, in the order of the tiles of the shared mega texture
    /// </summary>
    public enum CellType
    {
        Water = 0,
        Claimed,
        Thread
    }

    public enum PowerUpType
    {
        ScoreMultiplier = 0,
        Invulnerability,
        SlowDown,
        ExtraTime,
        ExtraLife
    }
    #endregion

    /// <summary>
    /// A game on one level: the LightFish covers the pond with its thread while the enemies
    /// move through the open water. It is won when the claimed share reaches the level's target.
    /// </summary>
    public class Game
    {
        public const int Columns = 48;
        public const int Rows = 27;
        /// <summary>
        /// The share of the pond that, claimed at once, puts a power-up on the water
        /// </summary>
        public const float PowerUpClaimShare = 0.1f;
        public const float PowerUpSeconds = 5.0f;
        public const float ExtraTimeSeconds = 15.0f;

        private static readonly float[] DifficultySpeeds = { 0.75f, 1.0f, 1.25f };

        private CellType[,] cells = new CellType[Columns, Rows];
        private Random random;
        private Player player;
        private int claimedCells;
        private float slowDownTime;

        #region Properties
        public LevelDesc Level { get; private set; }
        public GameType GameType { get; private set; }
        public UserInfo UserInfo { get; private set; }
        public PlayerManager PlayerManager { get; private set; }
        public EnemiesManager EnemiesManager { get; private set; }
        public InGameUI InGameUI { get; private set; }
        public float TimeLeft { get; private set; }
        public bool Won { get; private set; }
        public bool Lost { get; private set; }
        public bool HasPowerUp { get; private set; }
        public Point PowerUpCell { get; private set; }
        public PowerUpType PowerUpType { get; private set; }

        /// <summary>
        /// The claimed share of the pond inside its border
        /// </summary>
        public float ClaimedShare
        {
            get { return (float)claimedCells / ((Columns - 2) * (Rows - 2)); }
        }

        public bool Finished
        {
            get { return Won || Lost; }
        }
        #endregion

        /// <summary>
        /// Builds the pond of the level: its border is claimed ground, where the LightFish starts,
        /// and the level's enemies are put on the open water.
        /// </summary>
        public Game(LevelDesc level, GameType gameType, UserInfo userInfo, GameDifficulty difficulty, int seed)
        {
            Level = level;
            GameType = gameType;
            UserInfo = userInfo;
            random = new Random(seed);
            TimeLeft = gameType == GameType.TimeTrial ? level.TimeTrialTime : 0.0f;

            for (int x = 0; x < Columns; ++x)
            {
                for (int y = 0; y < Rows; ++y)
                {
                    bool border = x == 0 || y == 0 || x == Columns - 1 || y == Rows - 1;
                    cells[x, y] = border ? CellType.Claimed : CellType.Water;
                }
            }

            player = new Player(new Point(Columns / 2, 0));
            PlayerManager = new PlayerManager();
            PlayerManager.AddPlayer(player);

            EnemiesManager = new EnemiesManager();
            foreach (LevelEnemyDesc enemies in level.Enemies)
            {
                float speed = EnemyDescManager.Instance.GetEnemyDesc(enemies.Type).Speed * DifficultySpeeds[(int)difficulty];
                for (int i = 0; i < enemies.Count; ++i)
                {
                    Vector2 position = new Vector2(random.Next(3, Columns - 3) + 0.5f, random.Next(3, Rows - 3) + 0.5f);
                    Vector2 direction = new Vector2(random.Next(2) * 2 - 1, random.Next(2) * 2 - 1);
                    EnemiesManager.AddEnemy(new BaseEnemy(enemies.Type, position, direction, speed));
                }
            }

            InGameUI = new InGameUI(this);
        }

        #region Public Methods
        public CellType GetCell(int x, int y)
        {
            return cells[x, y];
        }

        public bool IsOpenWater(int x, int y)
        {
            return x >= 0 && y >= 0 && x < Columns && y < Rows && cells[x, y] != CellType.Claimed;
        }

        /// <summary>
        /// Moves the LightFish one cell. From claimed ground it enters open water only while drawing,
        /// and then leaves a thread behind it; reaching claimed ground again closes the thread.
        /// </summary>
        public void MovePlayer(int dx, int dy, bool drawing)
        {
            Point next = new Point(player.Position.X + dx, player.Position.Y + dy);
            if (Finished || next.X < 0 || next.Y < 0 || next.X >= Columns || next.Y >= Rows)
                return;

            CellType cell = cells[next.X, next.Y];
            bool onClaimedGround = player.Thread.Count == 0;
            if (cell == CellType.Thread || (onClaimedGround && cell == CellType.Water && !drawing))
                return;

            if (onClaimedGround && cell == CellType.Water)
                player.ThreadStart = player.Position;
            player.Position = next;

            if (cell == CellType.Water)
            {
                cells[next.X, next.Y] = CellType.Thread;
                player.Thread.Add(next);
            }
            else if (!onClaimedGround)
            {
                CloseThread();
            }

            if (HasPowerUp && player.Position == PowerUpCell)
                AcquirePowerUp();
            CheckEnemyTouches();
        }

        /// <summary>
        /// Moves the enemies and runs the timers
        /// </summary>
        public void Update(float elapsedInSecs)
        {
            if (Finished)
                return;

            player.InvulnerableTime -= elapsedInSecs;
            slowDownTime -= elapsedInSecs;
            if (GameType == GameType.TimeTrial)
            {
                TimeLeft = Math.Max(0.0f, TimeLeft - elapsedInSecs);
                if (TimeLeft <= 0.0f)
                {
                    Lost = true;
                    return;
                }
            }

            float enemyTime = slowDownTime > 0.0f ? elapsedInSecs * 0.5f : elapsedInSecs;
            for (int i = 0; i < EnemiesManager.NumEnemies; ++i)
                EnemiesManager.GetEnemy(i).Move(enemyTime, IsOpenWater);

            CheckEnemyTouches();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The thread becomes claimed ground, and so does every region of open water but the largest
        /// one that holds an enemy: the enemies enclosed in them die. The score grows by the cells
        /// claimed times the multiplier.
        /// </summary>
        private void CloseThread()
        {
            int newlyClaimed = player.Thread.Count;
            foreach (Point cell in player.Thread)
                cells[cell.X, cell.Y] = CellType.Claimed;
            player.Thread.Clear();

            List<List<Point>> regions = FindWaterRegions();
            List<Point> keptRegion = null;
            foreach (List<Point> region in regions)
            {
                if (CountEnemiesIn(region) > 0 && (keptRegion == null || region.Count > keptRegion.Count))
                    keptRegion = region;
            }

            foreach (List<Point> region in regions)
            {
                if (region == keptRegion)
                    continue;

                foreach (Point cell in region)
                    cells[cell.X, cell.Y] = CellType.Claimed;
                newlyClaimed += region.Count;
            }
            KillEnemiesOnClaimedGround();

            claimedCells += newlyClaimed;
            player.Score += newlyClaimed * player.Multiplier;

            if (HasPowerUp && cells[PowerUpCell.X, PowerUpCell.Y] == CellType.Claimed)
                HasPowerUp = false;
            if (!HasPowerUp && newlyClaimed >= PowerUpClaimShare * (Columns - 2) * (Rows - 2) && keptRegion != null)
            {
                HasPowerUp = true;
                PowerUpCell = keptRegion[random.Next(keptRegion.Count)];
                PowerUpType = (PowerUpType)random.Next(Enum.GetValues(typeof(PowerUpType)).Length);
            }

            if (ClaimedShare >= Level.TargetShare)
                Win();
        }

        private List<List<Point>> FindWaterRegions()
        {
            List<List<Point>> regions = new List<List<Point>>();
            bool[,] visited = new bool[Columns, Rows];
            for (int x = 0; x < Columns; ++x)
            {
                for (int y = 0; y < Rows; ++y)
                {
                    if (visited[x, y] || cells[x, y] != CellType.Water)
                        continue;

                    List<Point> region = new List<Point>();
                    Queue<Point> open = new Queue<Point>();
                    open.Enqueue(new Point(x, y));
                    visited[x, y] = true;
                    while (open.Count > 0)
                    {
                        Point cell = open.Dequeue();
                        region.Add(cell);
                        foreach (Point next in new Point[] { new Point(cell.X + 1, cell.Y), new Point(cell.X - 1, cell.Y),
                                                             new Point(cell.X, cell.Y + 1), new Point(cell.X, cell.Y - 1) })
                        {
                            if (cells[next.X, next.Y] == CellType.Water && !visited[next.X, next.Y])
                            {
                                visited[next.X, next.Y] = true;
                                open.Enqueue(next);
                            }
                        }
                    }
                    regions.Add(region);
                }
            }
            return regions;
        }

        private int CountEnemiesIn(List<Point> region)
        {
            int count = 0;
            for (int i = 0; i < EnemiesManager.NumEnemies; ++i)
            {
                if (region.Contains(EnemiesManager.GetEnemy(i).Cell))
                    count++;
            }
            return count;
        }

        private void KillEnemiesOnClaimedGround()
        {
            for (int i = EnemiesManager.NumEnemies - 1; i >= 0; --i)
            {
                BaseEnemy enemy = EnemiesManager.GetEnemy(i);
                if (cells[enemy.Cell.X, enemy.Cell.Y] == CellType.Claimed)
                {
                    EnemiesManager.RemoveEnemy(enemy);
                    player.KillEnemy();
                }
            }
        }

        private void AcquirePowerUp()
        {
            HasPowerUp = false;
            switch (PowerUpType)
            {
                case PowerUpType.ScoreMultiplier: player.Multiplier++; break;
                case PowerUpType.Invulnerability: player.InvulnerableTime = PowerUpSeconds; break;
                case PowerUpType.SlowDown: slowDownTime = PowerUpSeconds; break;
                case PowerUpType.ExtraTime: TimeLeft += GameType == GameType.TimeTrial ? ExtraTimeSeconds : 0.0f; break;
                case PowerUpType.ExtraLife: player.Lives++; break;
            }
            player.AcquirePowerUp();
        }

        /// <summary>
        /// An enemy touching the LightFish or its thread takes a life: the thread goes, the LightFish
        /// goes back to where it left claimed ground and the multiplier returns to x1.
        /// </summary>
        private void CheckEnemyTouches()
        {
            if (Finished || player.Thread.Count == 0 || player.InvulnerableTime > 0.0f)
                return;

            for (int i = 0; i < EnemiesManager.NumEnemies; ++i)
            {
                Point cell = EnemiesManager.GetEnemy(i).Cell;
                if (cell == player.Position || cells[cell.X, cell.Y] == CellType.Thread)
                {
                    foreach (Point threadCell in player.Thread)
                        cells[threadCell.X, threadCell.Y] = CellType.Water;
                    player.Thread.Clear();
                    player.Position = player.ThreadStart;
                    player.Multiplier = 1;
                    player.Lives--;
                    player.LivesLost++;
                    Lost = player.Lives <= 0;
                    return;
                }
            }
        }

        /// <summary>
        /// Writes the score and the rating to the user's records where they are better, saves them
        /// and tells the in-game UI.
        /// </summary>
        private void Win()
        {
            Won = true;
            GameRating rating = (GameRating)Math.Max((int)GameRating.D, (int)GameRating.A - player.LivesLost);
            UserInfo.GetLevelInfo(Level.Name).RecordResult(GameType, player.Score, rating);
            UserInfo.SaveUserData();
            InGameUI.NotifyWin();
        }
        #endregion
    }
}
