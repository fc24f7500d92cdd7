/*
 * Opens the game window with the saved resolution and fullscreen choice, then passes each frame to
 * the state machine. The state machine is built in LoadContent, after the shared sprite batch
 * exists. Each Update polls input before the state machine updates, and each Draw clears to black
 * before the states render.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Graphics;
using Shared.Input;

namespace Syrovio
{
    /// <summary>
    /// The game: it opens the window with the saved graphics settings and runs the state machine
    /// </summary>
    public class Syrovio : Game
    {
        private GraphicsDeviceManager graphicsManager;
        private InputManager inputManager;
        private SpriteBatch drawer;
        private SyrovioStateMachine stateMachine;

        #region Properties
        public InputManager InputManager
        {
            get { return inputManager; }
        }

        /// <summary>
        /// The sprite batch the game shares
        /// </summary>
        public SpriteBatch Drawer
        {
            get { return drawer; }
        }

        public SyrovioStateMachine StateMachine
        {
            get { return stateMachine; }
        }
        #endregion

        public Syrovio()
        {
            // The settings are read before the device manager is made, so the preferred back
            // buffer size and fullscreen flag come from them.
            GraphicsSettings.LoadGraphicsSettings();

            graphicsManager = new GraphicsDeviceManager(this);
            graphicsManager.PreferredBackBufferWidth = GraphicsSettings.ScreenResolutionX;
            graphicsManager.PreferredBackBufferHeight = GraphicsSettings.ScreenResolutionY;
            graphicsManager.IsFullScreen = GraphicsSettings.Fullscreen;

            Content.RootDirectory = "Content";
            Window.Title = "Syrovio";
            inputManager = new InputManager();
        }

        /// <summary>
        /// Quits the game
        /// </summary>
        public void Quit()
        {
            Exit();
        }

        protected override void LoadContent()
        {
            drawer = new SpriteBatch(GraphicsDevice);
            // Built here rather than in the constructor, since the graphics device is ready only
            // once LoadContent runs.
            stateMachine = new SyrovioStateMachine(this);
            stateMachine.LoadContent(null);
        }

        protected override void UnloadContent()
        {
            stateMachine.UnloadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            // Input is polled first so the states act on this frame's keys and buttons.
            inputManager.Update();
            stateMachine.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            stateMachine.Render((float)gameTime.ElapsedGameTime.TotalSeconds);
            base.Draw(gameTime);
        }
    }
}
