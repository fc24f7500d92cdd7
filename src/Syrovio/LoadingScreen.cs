using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Shared.GUI2D;
using SetupInfo = SpyderSetupInfo;
using Shared.Input;
using SpyderSetupInfo;
using Shared.GameStateMachine;
using Shared.Graphics;
using Shared.Utils;

namespace Syrovio
{
    /// <summary>
    /// Represents the loading screen that allows seamless loading mid-games.
    /// For now, there is no need to create an intertface for it, since no other screen
    /// will share functionality with it on the future.  If we need such a thing, I think
    /// it'd be best to rename this class to ProgressBarScreen, create an interface with
    /// no clashing names, and derive LoadingScreen plus whatever other screen from this class.
    /// </summary>
    public class LoadingScreen : Shared.GUI2D.Screen
    {
        /// <summary>
        /// The bar is laid out in fractions of the window: centred horizontally, 80% of the width
        /// and 4% of the height.
        /// </summary>
        public const float LoadingBarCenterX = 0.5f;
        public const float LoadingBarCenterY = 0.8f;
        public const float LoadingBarSizeX = 0.8f;
        public const float LoadingBarSizeY = 0.04f;


        Texture2D plainTexture;
        Rectangle wholeBarRect;
        Rectangle currentRect;
        Rectangle shadowBarRect;
        float percentageLoaded;
        ILoadingProgressMgr progressManager;


        /// <summary>
        /// Returns the percentage loaded as a value from 0.0f to 1.0f
        /// </summary>
        public float PercentageLoaded
        {
            get { return percentageLoaded; }
            // Clamped to 0..1, so a progress value outside 0..100 can never make the bar wider
            // than the whole bar.
            set { percentageLoaded = MathHelper.Clamp(value, 0.0f, 1.0f); }
        }

        public ILoadingProgressMgr ProgressManager
        {
            get { return progressManager; }
            set { progressManager = value; }
        }


        public LoadingScreen(SetupInfo.GameSetupInfo setupInfo, SpriteBatch spriteBatch, Rectangle windowRect, 
            ILoadingProgressMgr progressManager)
            : base(setupInfo.Content, setupInfo.Graphics, spriteBatch, setupInfo.InputManager, windowRect,"Loading Screen")
        {
            this.progressManager = progressManager;

            //Text to display that we are loading a level
            string fontName = "Fonts/FrontendBigFont";
            ShadowTextLabel label = new ShadowTextLabel(this, fontName, "Loading...", Color.White, Color.Black, 2,
                                                        new Vector2(LoadingBarCenterX, 0.7f), GUILocation.Center);
            AddControl(label);

            //calculate the pixel rect
            int centerX = (int)(LoadingBarCenterX * windowRect.Width);
            // For a 1280x720 window this gives centre (640, 576) and half sizes 512 and 14 (14.4
            // truncated), so the bar rectangle is (128, 562, 1024, 28).
            int centerY = (int)(LoadingBarCenterY * windowRect.Height);
            int sizeXHalf = (int)(LoadingBarSizeX * 0.5f * windowRect.Width);
            int sizeYHalf = (int)(LoadingBarSizeY * 0.5f * windowRect.Height);
            // Built from doubled half sizes, so the bar stays symmetric about its centre; an odd
            // size loses one pixel to truncation.
            wholeBarRect = new Rectangle(centerX - sizeXHalf, centerY - sizeYHalf, sizeXHalf * 2, sizeYHalf * 2);
            // The bar starts one pixel wide, so something is visible even at 0%.
            currentRect = new Rectangle(wholeBarRect.Left, wholeBarRect.Top, 1, wholeBarRect.Height);

            // At 1280x720 the shadow extends 6 pixels left and right and 4 pixels up and down: X
            // -6, Y -4, width +12, height +8.
            shadowBarRect = wholeBarRect;
            shadowBarRect.X -= (int)(windowRect.Width * 0.005f);
            shadowBarRect.Y -= (int)(windowRect.Height * 0.006f);
            shadowBarRect.Width += (int)(windowRect.Width * 0.01f);
            shadowBarRect.Height += (int)(windowRect.Height * 0.012f);
        }

        #region Public Methods
        public override void Activate(Shared.Input.InputType inputType)
        {
            base.Activate(inputType);

            // Reset so that a new load does not briefly show the previous load's progress.
            percentageLoaded = 0;
        }

        public override void LoadResources()
        {
            base.LoadResources();

            try
            {
                BackgroundImage = ContentManager.Load<Texture2D>("Frontend/LoadingScreen/LoadingScreen");

                // The plain texture is shared; it is created only the first time any screen needs
                // it.
                if (PlainColorTexture.PlainTexture == null)
                    PlainColorTexture.CreatePlainTexture(GraphicsDevice);
                plainTexture = PlainColorTexture.PlainTexture;
            }
            catch (Exception ex)
            {
                Log.WriteLine("Error loading assets for the Loading Screen!?");
                Log.WriteLine(ex.ToString());
            }
        }

        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);

            // FinishPercentage is read as 0..100 and turned into a fraction. The progress manager
            // must be set before the first Update.
            PercentageLoaded = progressManager.FinishPercentage / 100.0f;
            // With a 1024-pixel bar, 0% gives a width of 1 and 50% gives 1 + 512 = 513.
            currentRect.Width = 1 + (int)(wholeBarRect.Width * percentageLoaded);
        }

        public override void Render(float elapsedInSecs)
        {
            // This method begins and ends its own batch, so callers must not already have the
            // SpriteBatch begun. Later draws cover earlier ones: background, controls, shadow,
            // then the bar.
            SpriteBatch.Begin();

            //render the bg image
            RenderBackground(elapsedInSecs);

            //render the controls
            foreach (IControl control in Controls)
                control.Render(elapsedInSecs);

            //draw shadows beneath the loading bar
            SpriteBatch.Draw(plainTexture, shadowBarRect, new Color(0.25f, 0.25f, 0.25f, 0.5f));


            //draw the loading bar
            SpriteBatch.Draw(plainTexture, currentRect, Color.White);
            SpriteBatch.End();
        }
        #endregion

        #region Background Rendering
        /// <summary>
        /// Draws the background image keeping its aspect ratio.
        /// </summary>
        protected override void RenderBackground(float elapsedInSecs)
        {
            //current frustum ratio
            float imageRatio = (float)BackgroundImage.Width / (float)BackgroundImage.Height;
            // Aspect ratios are compared with a 0.01 tolerance, so near-equal ratios simply
            // stretch to the window instead of letterboxing by a pixel.
            float windowRatio = (float)WindowRect.Width / (float)WindowRect.Height;
            Rectangle drawRect = WindowRect;

            if (Math.Abs(windowRatio - imageRatio) > 0.01f)
            {
                // In a wider window the image is fit to the height and centred. For example, a 4:3
                // image in a 1280x720 window gets width 1.333 * 720 = 960 and X = (1280 - 960) / 2
                // = 160.
                if (windowRatio > imageRatio)
                {
                    drawRect.Width = (int)(imageRatio * drawRect.Height);
                    drawRect.X = (WindowRect.Width - drawRect.Width) / 2;
                }
                else
                {
                    // In a narrower window the image is fit to the width, and the leftover height
                    // is split evenly above and below.
                    drawRect.Height = (int)(drawRect.Width * (1.0f / imageRatio));
                    drawRect.Y = (WindowRect.Height - drawRect.Height) / 2;
                }
            }

            // BackgroundImageColorMask tints the image; areas outside drawRect are not drawn by
            // this method.
            this.SpriteBatch.Draw(BackgroundImage, drawRect, BackgroundImageColorMask);
        }
        #endregion
    }
}
