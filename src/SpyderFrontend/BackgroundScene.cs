using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Shared.GameStateMachine;
using Shared.Input;

namespace SpyderFrontend
{
    /// <summary>
    /// The scene behind the menus: the pond's backdrop, drawn into a render target that the
    /// screens show as their background.
    /// </summary>
    public class BackgroundScene
    {
        public const string BackdropImage = "Frontend/Background/Pond";
        public const float ScrollSpeed = 8.0f;

        private GraphicsDevice graphics;
        private ContentManager content;
        private ILoadingProgressMgr loadingProgressMgr;
        private RenderTarget2D renderTarget;
        private SpriteBatch spriteBatch;
        private Texture2D backdrop;
        private float scroll;

        public RenderTarget2D RenderTarget
        {
            get { return renderTarget; }
        }

        /// <summary>
        /// Creates the render target the scene is drawn into
        /// </summary>
        public BackgroundScene(GraphicsDevice graphics, ContentManager content, InputManager inputManager,
            ILoadingProgressMgr loadingProgressMgr)
        {
            this.graphics = graphics;
            this.content = content;
            this.loadingProgressMgr = loadingProgressMgr;

            renderTarget = new RenderTarget2D(graphics, 1280, 720);
            spriteBatch = new SpriteBatch(graphics);
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 50.0f);
        }

        public void LoadContent()
        {
            backdrop = content.Load<Texture2D>(BackdropImage);
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 100.0f);
        }

        public void UnloadContent()
        {
            backdrop = null;
        }

        /// <summary>
        /// Slides the backdrop slowly
        /// </summary>
        public void Update(float elapsedInSecs)
        {
            scroll = (scroll + ScrollSpeed * elapsedInSecs) % renderTarget.Width;
        }

        /// <summary>
        /// Draws the backdrop into the render target, then puts back the render targets set before
        /// </summary>
        public void Render(float elapsedInSecs)
        {
            RenderTargetBinding[] previousTargets = graphics.GetRenderTargets();

            graphics.SetRenderTarget(renderTarget);
            graphics.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.LinearWrap, null, null);
            spriteBatch.Draw(backdrop, renderTarget.Bounds,
                new Rectangle((int)scroll, 0, backdrop.Width, backdrop.Height), Color.White);
            spriteBatch.End();

            graphics.SetRenderTargets(previousTargets);
        }
    }
}
