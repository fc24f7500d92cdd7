using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Syrovio.Tests
{
    /// <summary>
    /// Runs the real game under a script: each frame the script gives the keyboard state that the
    /// input manager takes, with the mouse of the last click, then the state machine updates. Every
    /// game runs on one thread, the one that owns MonoGame's graphics, and each test gets its own
    /// user data folder.
    /// </summary>
    public class GameDriver : Syrovio
    {
        /// <summary>
        /// With a condition that never holds, Hold yields 1201 frames and throws on the next check.
        /// </summary>
        public const int MaxFrames = 1200;

        /// <summary>
        /// The thread starts the first time the class is used, and all games then run on it.
        /// </summary>
        private static BlockingCollection<Action> gameThreadWork = StartGameThread();

        // Disposing a game quits SDL under the next one, and a finalized one takes its window away
        // from under the graphics: the games stay alive until the tests end
        private static List<GameDriver> finishedGames = new List<GameDriver>();

        private IEnumerator<KeyboardState> script;
        private Exception failure;
        private MouseState mouse;

        private GameDriver()
        {
        }

        /// <summary>
        /// Starts the game in a new data folder and plays the script until it ends
        /// </summary>
        public static void Play(Func<GameDriver, IEnumerable<KeyboardState>> script)
        {
            // Done before the game thread runs the script factory, so the factory and the game see
            // the new folder.
            UseNewDataFolder();
            OnGameThread(() =>
            {
                GameDriver game = new GameDriver();
                // Added before Run, so even a game that fails stays referenced until the tests
                // end.
                finishedGames.Add(game);
                // The script is lazy: its steps and conditions run one frame at a time from
                // Update.
                game.script = script(game).GetEnumerator();
                game.Run();
                // Run returns after Exit. A script failure is rethrown here, on the test's side.
                if (game.failure != null)
                    throw new Exception("The script failed", game.failure);
            });
        }

        /// <summary>
        /// Points the user's data folder (XDG_CONFIG_HOME) at a new empty folder
        /// </summary>
        public static string UseNewDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "SyrovioTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // A process-wide variable, which is why the assembly disables parallel tests.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            return folder;
        }

        /// <summary>
        /// Runs the work on the game thread and waits for it
        /// </summary>
        public static void OnGameThread(Action work)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                gameThreadWork.Add(() =>
                {
                    // Every exception is caught, so done is always set and Wait cannot hang.
                    try { work(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        #region Script steps
        /// <summary>
        /// Frames with no key down until the condition holds
        /// </summary>
        public IEnumerable<KeyboardState> WaitUntil(Func<bool> condition)
        {
            return Hold(condition);
        }

        /// <summary>
        /// Frames with the keys held down until the condition holds
        /// </summary>
        public IEnumerable<KeyboardState> Hold(Func<bool> condition, params Keys[] keys)
        {
            // The condition is checked before each frame, so a condition that already holds yields
            // no frames.
            for (int frame = 0; !condition(); ++frame)
            {
                if (frame > MaxFrames)
                    throw new TimeoutException("The game did not reach the expected state");
                yield return new KeyboardState(keys);
            }
        }

        /// <summary>
        /// Presses and releases each key in turn
        /// </summary>
        public IEnumerable<KeyboardState> Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                // One frame down and one frame up per key, so two presses of the same key stay
                // separate.
                yield return new KeyboardState(key);
                yield return new KeyboardState();
            }
        }

        /// <summary>
        /// Waits for the frontend, skips the company logo and signs in on the initial screen
        /// </summary>
        public IEnumerable<KeyboardState> GoToMainMenu()
        {
            foreach (KeyboardState state in WaitUntil(() => Frontend != null && Frontend.ActiveScreen is SpyderFrontend.CompanyLogoScreen))
                yield return state;
            foreach (KeyboardState state in Press(Keys.Space))
                yield return state;
            foreach (KeyboardState state in WaitUntil(() => Frontend.ActiveScreen is SpyderFrontend.InitialScreen))
                yield return state;
            foreach (KeyboardState state in Press(Keys.Enter))
                yield return state;
            foreach (KeyboardState state in WaitUntil(() => Frontend.ActiveScreen is SpyderFrontend.MainMenuScreen))
                yield return state;
        }

        /// <summary>
        /// Presses and releases the left mouse button over that share of the active screen's window,
        /// which fills the back buffer
        /// </summary>
        public IEnumerable<KeyboardState> Click(float x, float y)
        {
            Rectangle window = Frontend.ActiveScreen.WindowRect;
            // For example, 0.5 and 0.9 of a 1280x720 window at the origin give the pixel (640,
            // 648).
            int pixelX = window.X + (int)(x * window.Width);
            int pixelY = window.Y + (int)(y * window.Height);
            foreach (ButtonState button in new[] { ButtonState.Pressed, ButtonState.Released })
            {
                // The mouse keeps this state for every later frame, released after the click.
                mouse = new MouseState(pixelX, pixelY, 0, button, ButtonState.Released, ButtonState.Released,
                    ButtonState.Released, ButtonState.Released);
                yield return new KeyboardState();
            }
        }

        public static IEnumerable<KeyboardState> Concat(params IEnumerable<KeyboardState>[] steps)
        {
            foreach (IEnumerable<KeyboardState> step in steps)
            {
                foreach (KeyboardState state in step)
                    yield return state;
            }
        }

        /// <summary>
        /// The steps, then the action
        /// </summary>
        public static IEnumerable<KeyboardState> Then(IEnumerable<KeyboardState> steps, Action action)
        {
            foreach (KeyboardState state in steps)
                yield return state;
            // Runs when the script moves past the last step, in the next Update, before that
            // frame's input.
            action();
        }
        #endregion

        /// <summary>
        /// The frontend state when it is the active one and has finished loading
        /// </summary>
        public SpyderFrontend.SpyderFrontendState Frontend
        {
            get
            {
                // Null while loading, so script conditions never see a state that is still
                // activating.
                if (StateMachine == null || StateMachine.Loading)
                    return null;
                return StateMachine.ActiveState as SpyderFrontend.SpyderFrontendState;
            }
        }

        /// <summary>
        /// The game state when it is the active one and has finished loading
        /// </summary>
        public SyrovioGame.SyrovioGameState GameState
        {
            get
            {
                if (StateMachine == null || StateMachine.Loading)
                    return null;
                return StateMachine.ActiveState as SyrovioGame.SyrovioGameState;
            }
        }

        protected override void Update(GameTime gameTime)
        {
            KeyboardState keyboard;
            try
            {
                if (!script.MoveNext())
                {
                    // The end of the script ends the game, and then Play returns.
                    Exit();
                    return;
                }
                keyboard = script.Current;
            }
            catch (Exception e)
            {
                // Kept for Play to rethrow after Run returns, instead of throwing inside the game
                // loop.
                failure = e;
                Exit();
                return;
            }

            // Set by reflection, and before the input update, so this frame's input sees the last
            // click.
            typeof(Shared.Input.InputManager).GetProperty("MouseState").SetValue(InputManager, mouse);
            InputManager.Update(keyboard, new GamePadState[Shared.Input.InputManager.NumGamePads]);
            StateMachine.Update(gameTime);
        }

        /// <summary>
        /// Deactivates the active state first, so that nothing of this game listens to the sign-in service
        /// </summary>
        protected override void UnloadContent()
        {
            // Skipped while loading, when a worker may still be activating the state.
            if (!StateMachine.Loading && StateMachine.ActiveState != null)
                StateMachine.ChangeState(null, null);
            base.UnloadContent();
        }

        private static BlockingCollection<Action> StartGameThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            // A background thread, so it does not keep the test process alive.
            thread.IsBackground = true;
            thread.Start();
            return work;
        }
    }
}
