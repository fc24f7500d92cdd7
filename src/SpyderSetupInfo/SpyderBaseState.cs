using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Shared.GameStateMachine;
using Shared.Input;

namespace SpyderSetupInfo
{
    /// <summary>
    /// The base of the game's states: they share the setup info, and draw into a final
    /// render target of a fixed size that is then shown scaled to fit the window.
    /// </summary>
    public abstract class SpyderBaseState : IGameState
    {
        protected GameSetupInfo setupInfo;
        protected RenderTarget2D finalRenderTarget;

        #region Properties
        public SpriteBatch SpriteBatch { get; set; }

        public GraphicsDevice Graphics
        {
            get { return setupInfo.Graphics; }
        }

        public ContentManager Content
        {
            get { return setupInfo.Content; }
        }

        public InputManager InputManager
        {
            get { return setupInfo.InputManager; }
        }

        public UserInfo User
        {
            get { return setupInfo.User; }
        }

        public abstract bool Active { get; }
        public abstract bool StateFinished { get; }
        public abstract bool ContentReady { get; }
        #endregion

        #region IGameState
        public abstract void LoadContent(ILoadingProgressMgr loadingProgressMgr);
        public abstract void UnloadContent();
        public abstract void Activate(ILoadingProgressMgr loadingProgressMgr);
        public abstract void Deactivate(ILoadingProgressMgr loadingProgressMgr);
        public abstract void Update(GameTime gameTime);
        public abstract void Render(float elapsedTimeInSecs);
        #endregion

        #region Protected Methods
        /// <summary>
        /// Creates the render target the state draws into
        /// </summary>
        protected void CreateFinalRenderTarget()
        {
            finalRenderTarget = new RenderTarget2D(Graphics, setupInfo.RenderTargetWidth, setupInfo.RenderTargetHeight);
        }

        /// <summary>
        /// Draws the final render target onto the window, scaled to fit and keeping its aspect
        /// </summary>
        protected void PresentFinalRenderTarget()
        {
            int windowWidth = Graphics.PresentationParameters.BackBufferWidth;
            int windowHeight = Graphics.PresentationParameters.BackBufferHeight;
            float scale = Math.Min((float)windowWidth / finalRenderTarget.Width,
                                   (float)windowHeight / finalRenderTarget.Height);
            int width = (int)(finalRenderTarget.Width * scale);
            int height = (int)(finalRenderTarget.Height * scale);

            Graphics.Clear(Color.Black);
            SpriteBatch.Begin();
            SpriteBatch.Draw(finalRenderTarget,
                new Rectangle((windowWidth - width) / 2, (windowHeight - height) / 2, width, height), Color.White);
            SpriteBatch.End();
        }
        #endregion
    }
}
