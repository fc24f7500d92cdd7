/*
 * Drives the achievements through real and hand-built games and checks the result by reading the
 * achievements file back, so each check sees what the achievements wrote to disk. One test plays a
 * full session through the menus with scripted keyboard input. The others build a game directly
 * and fire the manager's start and finish notifications around a win. Load runs before each check
 * because it resets the manager's event subscribers and rebuilds its achievement list from that
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Logic;
using SpyderFrontend;
using SpyderSetupInfo;
using Syrovio.Achievements;
using SyrovioGame;

using Game = SyrovioGame.Game;

using Xunit;

using static Syrovio.Tests.GameDriver;
using static Syrovio.Tests.GameTests;

namespace Syrovio.Tests
{
    public class AchievementTests
    {
        [Fact]
        public void KillingAnEnemyInARealGameUnlocksEnemyKilled()
        {
            // Assigned inside the callback and read only after Play returns.
            string achievementsFile = null;
            GameDriver.Play(game =>
            {
                // Same path as the manager's private FileName.
                achievementsFile = Path.Combine(UserInfo.DataFolder, "Achievements.txt");
                AchievementsManager.Instance.Load();
                UserInfo user = new UserInfo(Shared.Input.InputType.Keyboard);
                user.Name = Environment.UserName;
                LevelManager.Instance.LoadLevels();
                user.LoadUserData();
                // Saved before the menu input is played, so the loaded user already has a recorded
                // score on the first level.
                user.LevelRecords[0].BestScoreNormal = 100;
                user.SaveUserData();

                // The steps run in sequence: reach the main menu, press Enter twice, wait for the
                // map selection screen, press Enter, then play the crab enclosure.
                return Concat(game.GoToMainMenu(), game.Press(Keys.Enter, Keys.Enter),
                    game.WaitUntil(() => game.Frontend.ActiveScreen is MapSelectScreen), game.Press(Keys.Enter),
                    EncloseACrab(game));
            });

            // No Save call is needed here, because BaseAchievement.Achieved calls manager.Save as
            // soon as it unlocks.
            Assert.Contains("EnemyKilled", File.ReadAllLines(achievementsFile));
        }

        [Fact]
        public void TheWinningAchievementsFollowTheirRules()
        {
            Assert.True(Unlocks(AchievementType.FinishWith2Crabs, NewGame(GameType.Adventure, new Vector2(40, 5), new Vector2(42, 20))));
            Assert.False(Unlocks(AchievementType.FinishWith2Crabs, NewGame(GameType.Adventure, new Vector2(40, 5))));

            // The time trial is left with exactly 1 or 2 seconds before the winning line is drawn;
            // only the 1-second case is expected to unlock.
            Assert.True(Unlocks(AchievementType.FinishWitn1SecLeft, RunOutOfTime(NewGame(GameType.TimeTrial, new Vector2(40, 5)), 1.0f)));
            Assert.False(Unlocks(AchievementType.FinishWitn1SecLeft, RunOutOfTime(NewGame(GameType.TimeTrial, new Vector2(40, 5)), 2.0f)));
            // An Adventure game starts with TimeLeft at 0, and the test expects no unlock for it.
            Assert.False(Unlocks(AchievementType.FinishWitn1SecLeft, NewGame(GameType.Adventure, new Vector2(40, 5))));
        }

        [Fact]
        public void Chapter3CompletedNeedsAScoreOnAllItsNineLevels()
        {
            Game game = NewGame(GameType.Adventure);
            // This covers the eight records from 18 to 25, so the first finish must not unlock;
            // record 26 is the ninth.
            for (int i = 18; i < 26; ++i)
                game.UserInfo.LevelRecords[i].BestScoreNormal = 10;
            AchievementsManager.Instance.Load();
            AchievementsManager.Instance.NotifyGameFinished(game);
            Assert.False(IsSaved(AchievementType.Chapter3Completed));

            game.UserInfo.LevelRecords[26].BestScoreNormal = 10;
            AchievementsManager.Instance.NotifyGameFinished(game);
            Assert.True(IsSaved(AchievementType.Chapter3Completed));
        }

        #region Helpers
        /// <summary>
        /// Whether winning the game, watched from its start, unlocks the achievement
        /// </summary>
        private static bool Unlocks(AchievementType type, Game game)
        {
            AchievementsManager.Instance.Load();
            AchievementsManager.Instance.NotifyGameStarting(game);
            DrawLine(game, 30);
            // Asserted so that a false result means the rule failed, not that the game was never
            // won.
            Assert.True(game.Won);
            AchievementsManager.Instance.NotifyGameFinished(game);
            return IsSaved(type);
        }

        private static bool IsSaved(AchievementType type)
        {
            string file = Path.Combine(UserInfo.DataFolder, "Achievements.txt");
            // The existence check makes a missing file count as not saved instead of making
            // ReadAllLines throw.
            return File.Exists(file) && Array.IndexOf(File.ReadAllLines(file), type.ToString()) >= 0;
        }

        private static Game RunOutOfTime(Game game, float secondsLeft)
        {
            // Example: with 60 seconds left and secondsLeft 1, Update(59) leaves TimeLeft at 1,
            // and Lost stays false because the clock never reaches 0.
            game.Update(game.TimeLeft - secondsLeft);
            return game;
        }

        /// <summary>
        /// Waits on the border at column 10 until one crab is far left and going away while the
        /// other is far right, then holds Ctrl and Down to draw the line that encloses the left one
        /// </summary>
        private static IEnumerable<KeyboardState> EncloseACrab(GameDriver game)
        {
            Func<Game> pond = () => game.GameState.Game;
            Func<int, BaseEnemy> crab = i => pond().EnemiesManager.GetEnemy(i);
            Func<BaseEnemy, bool> leavingLeft = enemy => enemy.Position.X < 7 && enemy.Direction.X < 0;

            foreach (KeyboardState state in game.WaitUntil(() => game.GameState != null))
                yield return state;
            // The LightFish starts at column 24 on the top border, so holding Left walks it along
            // claimed ground.
            foreach (KeyboardState state in game.Hold(() => pond().PlayerManager.GetPlayer(0).Position.X == 10, Keys.Left))
                yield return state;
            foreach (KeyboardState state in game.WaitUntil(() =>
                (leavingLeft(crab(0)) && crab(1).Position.X > 20) || (leavingLeft(crab(1)) && crab(0).Position.X > 20)))
                yield return state;
            // The enclosed crab is removed when the line closes, which drops NumEnemies to 1 and
            // ends the hold.
            foreach (KeyboardState state in game.Hold(() => pond().EnemiesManager.NumEnemies < 2, Keys.LeftControl, Keys.Down))
                yield return state;
        }
        #endregion
    }
}
