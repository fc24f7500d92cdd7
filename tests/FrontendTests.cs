/*
 * Drives the real game through GameDriver.Play with scripted keyboard frames, and in one theory a
 * mouse click, then checks the frontend screen the script ends on or the user data the game saved.
 * Most tests go through AssertScreenAfter, which reaches the main menu with GoToMainMenu, plays
 * the test's steps and records the active screen's type in a Then action. That action runs on the
 * game thread, in the Update whose MoveNext steps past the last frame, just before the script ends
 * and the game exits. Values caught in closures are read only after Play returns. Play points the
 * data folder at a new empty one, so each test starts as a new user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using Shared.GameStateMachine;
using Shared.GUI2D;
using Shared.Input;
using SpyderFrontend;
using SpyderSetupInfo;

using Xunit;

using static Syrovio.Tests.GameDriver;

namespace Syrovio.Tests
{
    /// <summary>
    /// The menu jobs, through the real game and its input manager
    /// </summary>
    public class FrontendTests
    {
        [Fact]
        public void StartLoadsEverythingAndShowsTheCompanyLogo()
        {
            float loaded = 0.0f;
            GameDriver.Play(game => game.WaitUntil(() =>
            {
                // The private loading manager is read by reflection on every frame checked. When
                // the wait ends, loaded holds the percentage from the frame on which the logo
                // became active.
                loaded = ((ILoadingProgressMgr)typeof(SyrovioStateMachine)
                    .GetField("loadingProgressMgr", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(game.StateMachine)).FinishPercentage;
                return game.Frontend != null && game.Frontend.ActiveScreen is CompanyLogoScreen;
            }));

            // Loading must already be complete when the logo first shows.
            Assert.Equal(100.0f, loaded);
        }

        [Fact]
        public void EnterOnTheInitialScreenSignsInTheSystemUser()
        {
            UserInfo user = null;
            // GoToMainMenu presses Enter on the initial screen from the keyboard, and the user is
            // read once the main menu is active.
            GameDriver.Play(game => Then(game.GoToMainMenu(), () => user = game.StateMachine.GameSetupInfo.User));

            Assert.Equal(Environment.UserName, user.Name);
            Assert.Equal(InputType.Keyboard, user.InputType);
        }

        [Fact]
        public void DownThenEnterOnTheMainMenuOpensTheOptions()
        {
            // The menu order the tests rely on, counted in Downs from the first item: 0 opens the
            // level select, 1 the options, 2 the help screens, 3 the credits.
            AssertScreenAfter<OptionsScreen>(game => game.Press(Keys.Down, Keys.Enter));
        }

        [Fact]
        public void HowToPlayStepsThroughTheHelpScreens()
        {
            // Each further Enter moves on one help screen, and the third screen is the enemies
            // one.
            AssertScreenAfter<HelpEnemiesScreen>(game => game.Press(Keys.Down, Keys.Down, Keys.Enter, Keys.Enter, Keys.Enter));
        }

        [Fact]
        public void CreditsAreShownFromTheMainMenu()
        {
            AssertScreenAfter<CreditsScreen>(game => game.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter));
        }

        [Fact]
        public void SpaceOnTheMapOpensTheLeaderboards()
        {
            // The wait makes Space land only once the map select is active, whatever frame the
            // second Enter's screen appears on.
            AssertScreenAfter<LeaderboardScreen>(game => Concat(game.Press(Keys.Enter, Keys.Enter),
                game.WaitUntil(() => game.Frontend.ActiveScreen is MapSelectScreen), game.Press(Keys.Space)));
        }

        [Fact]
        public void AReleaseThatChangesTheScreenDoesNotReachTheNewScreen()
        {
            // Enter on Adventure Game opens the level select, whose own Enter would open the map
            AssertScreenAfter<LevelSelectScreen>(game => game.Press(Keys.Enter));
        }

        [Fact]
        public void ALockedChapterShowsTheLockedMessageAndStays()
        {
            ShadowTextLabel lockedLabel = null;
            // A new user has only the first chapter open, so Right selects a locked one. First
            // throws when no label has that text.
            AssertScreenAfter<LevelSelectScreen>(game => Then(game.Press(Keys.Enter, Keys.Right, Keys.Enter),
                () => lockedLabel = game.Frontend.ActiveScreen.Controls.OfType<ShadowTextLabel>()
                    .First(label => label.Text == "Chapter Locked!")));

            // The label is enabled when the locked message is shown, and the screen assertion
            // above shows the level select stayed active.
            Assert.True(lockedLabel.Enabled);
        }

        [Fact]
        public void TheMusicVolumeChosenIsSavedForTheUser()
        {
            // In the options, Down selects the music volume and Right raises it one step. Escape
            // goes back to the main menu and saves the volume.
            AssertScreenAfter<MainMenuScreen>(game => game.Press(Keys.Down, Keys.Enter, Keys.Down, Keys.Right, Keys.Escape));

            // A new UserInfo loads from the same folder the game used, because XDG_CONFIG_HOME
            // still points where Play set it.
            UserInfo user = new UserInfo(InputType.Keyboard);
            user.Name = Environment.UserName;
            user.LoadUserData();
            Assert.Equal(60, user.Options.MusicVolume);
        }

        [Theory]
        [InlineData(new Keys[] { })]
        [InlineData(new Keys[] { Keys.Up, Keys.Up, Keys.Right })]
        public void ANewResolutionOpensTheGraphicsChangedMessage(Keys[] thenOtherOptions)
        {
            // Five Downs in the options reach the resolution, and Right picks the next one. The
            // second case changes other options before Escape; the message must still come.
            AssertScreenAfter<GraphicsSettingsChangedMsgScreen>(game => Concat(game.Press(Keys.Down, Keys.Enter,
                Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Right), game.Press(thenOtherOptions), game.Press(Keys.Escape)));

            // The resolution after one Right is 960 pixels high.
            Assert.Equal(960, global::Graphics.GraphicsSettings.ScreenResolutionY);
        }

        /// <summary>
        /// The keys open the screen, the last one for a user who plays with the mouse, who then clicks
        /// where the screen says "Press here"
        /// </summary>
        [Theory]
        [InlineData(new[] { Keys.Down, Keys.Down, Keys.Down, Keys.Enter }, 0.5f, 0.9f, typeof(MainMenuScreen))]
        [InlineData(new[] { Keys.Down, Keys.Down, Keys.Enter }, 0.25f, 0.925f, typeof(MainMenuScreen))]
        [InlineData(new[] { Keys.Down, Keys.Down, Keys.Enter }, 0.75f, 0.925f, typeof(HelpScreen2))]
        [InlineData(new[] { Keys.Down, Keys.Down, Keys.Enter, Keys.Enter }, 0.25f, 0.9f, typeof(MainMenuScreen))]
        [InlineData(new[] { Keys.Down, Keys.Down, Keys.Enter, Keys.Enter }, 0.75f, 0.9f, typeof(HelpEnemiesScreen))]
        [InlineData(new[] { Keys.Down, Keys.Down, Keys.Enter, Keys.Enter, Keys.Enter }, 0.25f, 0.9f, typeof(MainMenuScreen))]
        [InlineData(new[] { Keys.Enter }, 0.75f, 0.9f, typeof(MainMenuScreen))]
        [InlineData(new[] { Keys.Enter, Keys.Enter }, 0.75f, 0.925f, typeof(LevelSelectScreen))]
        [InlineData(new[] { Keys.Enter, Keys.Enter, Keys.Space }, 0.25f, 0.9f, typeof(MapSelectScreen))]
        public void AMouseUserClicksThePressHereLabels(Keys[] keys, float x, float y, Type expected)
        {
            // All keys but the last are pressed as a keyboard user, then the input type switches
            // to mouse. The last key therefore opens its screen for a mouse user, and the click
            // lands at that share of the window. For { Enter } the Take yields no keys, so the
            // switch happens on the main menu itself.
            AssertScreenAfter(expected, game => Concat(
                Then(game.Press(keys.Take(keys.Length - 1).ToArray()),
                    () => game.StateMachine.GameSetupInfo.User.InputType = InputType.Mouse),
                game.Press(keys.Last()), game.Click(x, y)));
        }

        [Fact]
        public void ABestScoreOnTheFirstLevelUnlocksTheSecond()
        {
            LevelManager.Instance.LoadLevels();
            UserInfo user = new UserInfo(InputType.Keyboard);
            List<bool> enabled = null;

            GameDriver.Play(game =>
            {
                // The user data is written inside the callback because Play has just switched to a
                // new data folder. The game then reads this best score when GoToMainMenu signs the
                // user in.
                user.Name = Environment.UserName;
                user.LoadUserData();
                user.LevelRecords[0].BestScoreNormal = 100;
                user.SaveUserData();
                return Then(Concat(game.GoToMainMenu(), game.Press(Keys.Enter, Keys.Enter),
                    game.WaitUntil(() => game.Frontend.ActiveScreen is MapSelectScreen)),
                    () => enabled = game.Frontend.ActiveScreen.Controls.OfType<LevelButton>().Select(b => b.Enabled).ToList());
            });

            // The map shows nine level buttons; only the first two are open.
            Assert.Equal(new[] { true, true, false, false, false, false, false, false, false }, enabled);
        }

        [Fact]
        public void ConfirmingTheQuitShowsTheGoodByeScreenThenQuits()
        {
            SpyderFrontendState frontend = null;
            GameDriver.Play(game =>
            {
                // WaitUntil checks the condition before every frame, so frames runs 1 to 16 and 15
                // empty frames pass before the second Escape and Enter.
                int frames = 0;
                // The last WaitUntil never ends by itself; it throws after MaxFrames. The test
                // therefore passes only if the game exits on its own first.
                return Concat(game.GoToMainMenu(), game.Press(Keys.Escape),
                    game.WaitUntil(() => ++frames > 15), game.Press(Keys.Escape, Keys.Enter),
                    Then(game.WaitUntil(() => game.Frontend.ActiveScreen is GoodByeScreen), () => frontend = game.Frontend),
                    game.WaitUntil(() => false));
            });

            // The game quit by itself: the script did not run out of frames
            Assert.True(frontend.QuitGame);
        }

        [Fact]
        public void SigningOutOnAMenuGoesBackToTheInitialScreen()
        {
            // Signing a gamer in on the keyboard's player index and out again must bring the
            // frontend back to the initial screen.
            AssertScreenAfter<InitialScreen>(game => Then(game.Press(Keys.Down),
                () => SignedInGamer.SignIn("Tester", (PlayerIndex)InputType.Keyboard).SignOut()));
        }

        #region Helpers
        /// <summary>
        /// From the main menu, plays the steps and checks the screen they end on
        /// </summary>
        private static void AssertScreenAfter<T>(Func<GameDriver, IEnumerable<KeyboardState>> steps)
        {
            AssertScreenAfter(typeof(T), steps);
        }

        private static void AssertScreenAfter(Type expected, Func<GameDriver, IEnumerable<KeyboardState>> steps)
        {
            Type screen = null;
            // Press with no keys yields no frames, so the screen is read straight after the step's
            // last frame has gone through the input manager and the state machine.
            GameDriver.Play(game => Then(Concat(game.GoToMainMenu(), steps(game), game.Press()),
                () => screen = game.Frontend.ActiveScreen.GetType()));

            Assert.Equal(expected, screen);
        }

        #endregion
    }
}
