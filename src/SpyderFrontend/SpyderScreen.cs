using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Shared.GUI2D;
using Shared.Input;
using Shared.Utils;
using Shared.Graphics;
using SpyderSetupInfo;

namespace SpyderFrontend
{
    /// <summary>
    /// A spyder screen will contain a set of controls including buttons, boxes, etc. And will
    /// also be in charge of confirming buttons. Observe that this screen just displays one consecutive
    /// set of controls. For more complicated operations, like say confirm the selection before
    /// proceeding we might need more than one spyder screen.
    /// </summary>
    public class SpyderScreen : Screen
    {

        // Active input type, saved in this class so that nested screens can use this variable        
        protected InputType activeInputType;
        // Background scene, stored here so that subclass can access it easily
        protected BackgroundScene background;


        /// <summary>
        /// Constructor
        /// </summary>
        public SpyderScreen(
            ContentManager content,
            GraphicsDevice graphics,
            SpriteBatch spriteBatch,
            InputManager inputManager,
            Rectangle windowRect,
            string name,
            BackgroundScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, name)
        {
            // Stored for RenderBackground, which reads its RenderTarget on every frame, so a null
            // scene fails at the first render rather than here.
            background = backgroundScene;
        }

        /// <summary>
        /// Makes changes that are necessary to let the screen know that it has to be in charge
        /// of the rendering and updating of the buttons
        /// </summary>
        public override void Activate(InputType inputType)
        {
            // Set before the base call so the value is already in place while base activation
            // runs; subclass input handlers compare incoming events against it.
            activeInputType = inputType;

            // Let the base class activate this screen            
            base.Activate(inputType);
        }

        /// <summary>
        /// Renders the screen and each of its controls
        /// </summary>
        public override void Render(float elapsedInSecs)
        {
            // Routes through the virtual overload with no target, so a subclass overriding the
            // two-argument Render also handles this call.
            Render(elapsedInSecs, null);
        }

        /// <summary>
        /// Renders the screen and each of its controls, including a base
        /// render argument which we can use to render to either to
        /// the screen or to a off screen render target.
        /// </summary>
        public virtual void Render(
            float elapsedInSecs,
            RenderTarget2D finalRenderTarget)
        {            
            // Clear screen before doing anyting else
            this.GraphicsDevice.Clear(Color.Black);
            // The clear comes first so everything the base class draws lands on a black frame
            // instead of the previous frame's pixels.
            base.Render(elapsedInSecs);
        }
        
        /// <summary>
        /// Renders the screen's background overriding the standard
        /// background rendering
        /// </summary>
        protected override void RenderBackground(float elapsedInSecs)
        {
            // Change the texture assigned to the background color
            BackgroundImage = background.RenderTarget;
            
            // Change the background color to be darker so that
            // the text renders on top
            BackgroundImageColorMask = new Color(0.6f, 0.6f, 0.6f);

            // Render the screen's background
            base.RenderBackground(elapsedInSecs);            
        }
    }
}
