/*
 * Shows a logo on a black screen that fades in over 0.5 s, holds at full color for 2 s and fades
 * out over 1 s, then raises ScreenFinishedEvent. Releasing any key, or the A, B, X, Y, Back or
 * Start button, raises that event straight away. Activate resets the timer and makes the logo
 * transparent. Update turns the elapsed time into a color mask, and Render draws the background
 * image with that mask.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Shared.GUI2D;
using Shared.Input;
using SpyderSetupInfo;

namespace SpyderFrontend
{
    /// <summary>
    /// This screen is on almost completely black and says goodby to the user
    /// </summary>
    public class GoodByeScreen : SpyderScreen
    {
        /// <summary>
        /// Phase lengths in seconds; the whole sequence lasts their sum, 3.5 s, after which Update
        /// ends the screen.
        /// </summary>
        public const float FadeInTime = 0.5f;
        public const float FullColorTime = 2f;
        public const float FadeOutTime = 1f;

        /// <summary>
        /// Seconds since the last Activate; Update compares it against the phase boundaries 0.5,
        /// 2.5 and 3.5.
        /// </summary>
        private float timer = 0f;

        /* Events */
        public event ScreenEventDelegate ScreenFinishedEvent;
        public GoodByeScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect, BackgroundScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, "Good Bye Screen", backgroundScene)
        {  }

        /// <summary>
        /// This just loads the logo shown as the background of this screen
        /// </summary>
        public override void LoadResources()
        {
            base.LoadResources();

            BackgroundImage = ContentManager.Load<Texture2D>(@"LordeTiaLogo/LordeTia-Logo-Xbox");
            // Activate replaces this mask with a transparent one, so the black set here only
            // matters if the screen is drawn before activation.
            BackgroundImageColorMask = Color.Black;
        }

        /// <summary>
        ///  This sets this screen to active and resets the fade timer and color mask.
        /// </summary>
        /// <param name="inputType"></param>
        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            timer = 0f;
            // Starting transparent means the first frames draw nothing over the black clear until
            // Update raises the mask.
            BackgroundImageColorMask = new Color( 0, 0, 0, 0 );
        }

        /// <summary>
        /// Deactivates this screen and it's callbacks
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();    
        }

        /// <summary>
        /// Register all the input handlers.
        /// </summary>
        protected override void RegisterCallbacks()
        {
            // Every listed key or button release ends the screen early through the same handlers.
            InputManager.KeyReleasedEvent += new OnKeyEvent( OnKeyReleasedEvent );
            InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent( OnGamePadButtonReleased );
            InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent( OnGamePadButtonReleased );
            InputManager.XGamePadButtonReleasedEvent += new OnGamePadEvent( OnGamePadButtonReleased );
            InputManager.YGamePadButtonReleasedEvent += new OnGamePadEvent( OnGamePadButtonReleased );
            InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent( OnGamePadButtonReleased ); 
            InputManager.StartGamePadButtonReleasedEvent += new OnGamePadEvent( OnGamePadButtonReleased );
        }

        /// <summary>
        /// Removes the handlers added in RegisterCallbacks; a freshly built delegate matches the
        /// subscribed one because delegate equality compares target and method.
        /// </summary>
        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= new OnKeyEvent( OnKeyReleasedEvent );
            InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent( OnGamePadButtonReleased );
            InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent( OnGamePadButtonReleased );
            InputManager.XGamePadButtonReleasedEvent -= new OnGamePadEvent( OnGamePadButtonReleased );
            InputManager.YGamePadButtonReleasedEvent -= new OnGamePadEvent( OnGamePadButtonReleased );
            InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent( OnGamePadButtonReleased ); 
            InputManager.StartGamePadButtonReleasedEvent -= new OnGamePadEvent( OnGamePadButtonReleased );
        }

        /// <summary>
        /// Fades the logo in and out and finishes the screen when the fade is over
        /// </summary>
        /// <param name="elapsedInSecs"></param>
        public override void Update(float elapsedInSecs)
        {
            timer += elapsedInSecs;

            // Phases are tested from the last one backward, so each test needs only a lower bound.
            // Past 3.5 s the mask goes transparent and the finish event fires, and it fires again
            // on each later Update while the timer stays past the end.
            if( timer >= ( FadeInTime + FullColorTime + FadeOutTime ) )
            {
                BackgroundImageColorMask = new Color( 0, 0, 0, 0 );
                if( ScreenFinishedEvent != null )
                {
                    ScreenFinishedEvent( this );
                }
                return;
            }

            if( timer >= ( FadeInTime + FullColorTime ) )
            {
                // Fade-out example: at timer 3.0 the value is 1 - (3.0 - 0.5 - 2) / 1 = 0.5, so
                // all four channels are at half; at 3.5 it reaches 0.
                float tempColor = 1f - (timer - FadeInTime - FullColorTime)/FadeOutTime;
                BackgroundImageColorMask = new Color( tempColor, tempColor, tempColor, tempColor );
                return;
            }

            if( timer >= FadeInTime )
            {
                BackgroundImageColorMask = new Color( 1f, 1f, 1f, 1f );
                return;
            }

            // Fade-in example: at timer 0.25 the amount is 0.25 / 0.5 = 0.5. Scaling all four
            // channels equally fades the image evenly against the black clear under SpriteBatch's
            // default premultiplied alpha blending.
            float colorAmount = timer /FadeInTime;
            BackgroundImageColorMask = new Color( colorAmount, colorAmount, colorAmount, colorAmount );
        }

        /// <summary>
        /// Draws the background logo
        /// </summary>
        /// <param name="elapsedInSecs"></param>
        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            GraphicsDevice.SetRenderTarget( finalRenderTarget );
            // Clearing to black each frame gives the dark backdrop that the logo fades into and
            // out of.
            GraphicsDevice.Clear(Color.Black);

            SpriteBatch.Begin();
            SpriteBatch.Draw( BackgroundImage, new Vector2( 0, 0 ), BackgroundImageColorMask );

            SpriteBatch.End();
        }

        #region Event handlers
        // Key Event Handler
        public void OnKeyReleasedEvent(object sender, KeyEventArgs args)
        {
            // Finishes immediately on any key, whatever the fade phase.
            if (ScreenFinishedEvent != null)
            {
                ScreenFinishedEvent(this);
            }
        }

        public void OnGamePadButtonReleased(object sender, GamePadEventArgs args)
        {
            if (ScreenFinishedEvent != null)
            {
                ScreenFinishedEvent(this);
            }
        }
        #endregion

    }
}
