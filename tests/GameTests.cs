/*
 * Tests the play of a level in two ways. One test runs the whole game through GameDriver, holding
 * keys to win the first level and continue to the next. The others build a Game directly with
 * NewGame, in a new data folder, on the first level, with the level's enemies replaced by crabs
 * where the test puts them. These tests move the player one cell at a time with MovePlayer, whose
 * last argument marks whether a thread is drawn. DrawLine cuts the pond with a vertical thread
 * from the top border to the bottom one, and the tests check kills, score, cells, lives and the
 * win.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Logic;
using Shared.Input;
using SpyderFrontend;
using SpyderSetupInfo;
using SyrovioGame;

using Game = SyrovioGame.Game;

using Xunit;

using static Syrovio.Tests.GameDriver;

namespace Syrovio.Tests
{
    /// <summary>
    /// Playing a level through the state machine, and the rules of the pond
    /// </summary>
    public class GameTests
    {
        [Fact]
        public void WinningTheFirstLevelUnlocksTheSecondAndEnterPlaysIt()
        {
            UserInfo user = null;
            LevelDesc nextLevel = null;
            // Enter twice reaches the map select and a third Enter plays the first level. The
            // Enter after the win starts the next level, and the user is read as soon as that
            // press ends.
            GameDriver.Play(game => Concat(game.GoToMainMenu(), game.Press(Keys.Enter, Keys.Enter),
                game.WaitUntil(() => game.Frontend.ActiveScreen is MapSelectScreen), game.Press(Keys.Enter),
                WinByClaimingOneSide(game),
                Then(game.Press(Keys.Enter), () => user = game.StateMachine.GameSetupInfo.User),
                Then(game.WaitUntil(() => game.GameState != null), () => nextLevel = game.StateMachine.GameSetupInfo.Level)));

            LevelDesc firstLevel = LevelManager.Instance.GetGameLevel(0);
            Assert.True(user.GetLevelInfo(firstLevel.Name).BestScoreNormal > 0);
            Assert.True(user.IsLevelUnlocked(LevelManager.Instance.GetGameLevel(1).Name, GameType.Adventure));
            Assert.Same(LevelManager.Instance.GetGameLevel(1), nextLevel);
        }

        [Fact]
        public void AClosedThreadClaimsTheRegionsWithoutTheLargestEnemyRegion()
        {
            Game game = NewGame(GameType.Adventure, new Vector2(3, 3), new Vector2(30, 15));
            Player player = game.PlayerManager.GetPlayer(0);
            int kills = 0;
            player.PlayerKillsEnemyEvent += sender => kills++;

            // The left strip holds the smaller crab's region: the crab enclosed there dies
            DrawLine(game, 10);
            Assert.Equal(1, kills);
            Assert.Equal(1, game.EnemiesManager.NumEnemies);
            Assert.Equal(2, player.Multiplier);
            // 500 points: the product 10 × 25 at the multiplier of 2 asserted just above.
            Assert.Equal(10 * 25 * 2, player.Score);

            // The right strip holds no enemy: it is claimed, the crab's region stays open water
            DrawLine(game, 40);
            // Cell (43, 12) lies right of column 40 and is claimed, while the crab's cell (30, 15)
            // stays water.
            Assert.Equal(CellType.Claimed, game.GetCell(43, 12));
            Assert.Equal(CellType.Water, game.GetCell(30, 15));
            Assert.Equal(1, kills);
        }

        [Fact]
        public void AnEnemyTouchingTheThreadCostsALifeAndTheMultiplier()
        {
            Game game = NewGame(GameType.Adventure, new Vector2(24, 3));
            Player player = game.PlayerManager.GetPlayer(0);
            player.Multiplier = 3;

            // From the top border the player steps left to (23, 0) without a thread. It then draws
            // down, right and down into the crab's cell (24, 3).
            game.MovePlayer(-1, 0, false);
            game.MovePlayer(0, 1, true);
            game.MovePlayer(0, 1, true);
            game.MovePlayer(1, 0, true);
            game.MovePlayer(0, 1, true);
            Assert.Equal(2, player.Lives);
            Assert.Equal(1, player.Multiplier);
            Assert.Empty(player.Thread);
            // After the hit the thread is cleared, its cells turn back to water and the player
            // returns to (23, 0), where the thread began.
            Assert.Equal(new Point(23, 0), player.Position);
            Assert.Equal(CellType.Water, game.GetCell(23, 1));
        }

        [Fact]
        public void ReachingTheTargetWinsOnce()
        {
            Game game = NewGame(GameType.Adventure, new Vector2(40, 12));
            int wins = 0;
            game.InGameUI.WinGameEvent += sender => wins++;

            // One line at column 20 does not reach the target. The lines at 30 and 33 do, and the
            // win event must fire once only.
            DrawLine(game, 20);
            Assert.False(game.Won);
            DrawLine(game, 30);
            DrawLine(game, 33);
            Assert.True(game.Won);
            Assert.Equal(1, wins);
            Assert.Equal(GameRating.A, game.UserInfo.GetLevelInfo(game.Level.Name).RatingNormal);
        }

        #region Helpers
        /// <summary>
        /// A game on the first level for a new user, with still crabs where given
        /// </summary>
        public static Game NewGame(GameType gameType, params Vector2[] crabs)
        {
            // A new data folder means the user starts with no saved records.
            UseNewDataFolder();
            LevelManager.Instance.LoadLevels();
            EnemyDescManager.Instance.LoadEnemyDescs();
            UserInfo user = new UserInfo(InputType.Keyboard);
            user.Name = "Tester";
            user.LoadUserData();

            Game game = new Game(LevelManager.Instance.GetGameLevel(0), gameType, user, GameDifficulty.Medium, 0);
            // The level's own enemies are removed so that only the given crabs are in the pond.
            while (game.EnemiesManager.NumEnemies > 0)
                game.EnemiesManager.RemoveEnemy(game.EnemiesManager.GetEnemy(0));
            foreach (Vector2 crab in crabs)
                game.EnemiesManager.AddEnemy(new BaseEnemy(EnemyType.Crab, crab + new Vector2(0.5f), Vector2.One, 0.0f));
            return game;
        }

        /// <summary>
        /// Goes along the top border to the column and draws a thread down to the bottom border
        /// </summary>
        public static void DrawLine(Game game, int column)
        {
            Player player = game.PlayerManager.GetPlayer(0);
            // The walk along the top border draws no thread and stops early if the game has
            // finished.
            while (player.Position.X != column && !game.Finished)
                game.MovePlayer(Math.Sign(column - player.Position.X), 0, false);
            // Rows - 1 steps down with the thread take the player from row 0 to the bottom border.
            for (int y = 0; y < Game.Rows - 1; ++y)
                game.MovePlayer(0, 1, true);
            // Walking back up to row 0 leaves the player on the top border for the next DrawLine.
            while (player.Position.Y > 0 && !game.Finished)
                game.MovePlayer(0, -1, false);
        }

        /// <summary>
        /// Holds the arrow keys and Ctrl to draw one line that claims the side of the pond away
        /// from the level's only crab, when the crab is far on the other side and going away
        /// </summary>
        private static IEnumerable<KeyboardState> WinByClaimingOneSide(GameDriver game)
        {
            int column = 0;
            // These read the current game on every call, so they only work once a game state
            // exists. The && below makes sure of that before the crab is read.
            Func<Game> pond = () => game.GameState.Game;
            Func<Player> player = () => pond().PlayerManager.GetPlayer(0);
            Func<BaseEnemy> crab = () => pond().EnemiesManager.GetEnemy(0);

            foreach (KeyboardState state in game.WaitUntil(() => game.GameState != null &&
                ((crab().Position.X > 38 && crab().Direction.X > 0) || (crab().Position.X < 9 && crab().Direction.X < 0))))
                yield return state;

            // With the crab right of 38 the line goes at column 28 and claims the left side; with
            // it left of 9 the line goes at 19 and claims the right side.
            column = crab().Position.X > 38 ? 28 : 19;
            Keys side = column < player().Position.X ? Keys.Left : Keys.Right;
            // Hold throws a TimeoutException if the column or the win takes more than MaxFrames
            // frames.
            foreach (KeyboardState state in game.Hold(() => player().Position.X == column, side))
                yield return state;
            foreach (KeyboardState state in game.Hold(() => pond().Won, Keys.LeftControl, Keys.Down))
                yield return state;
        }
        #endregion
    }
}
