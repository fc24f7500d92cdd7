/*
 * Shows a logo image that fades in over one second, holds at full brightness for two, fades out
 * over one, then raises ScreenFinishedEvent. Activate restarts the timer and hides the image,
 * Update advances the timer and recomputes the colour mask, and Render draws the image with that
 * mask over a black clear. Releasing any key, or the A, B, X, Y, Back or Start button on a
 * gamepad, raises the same event at once so the logo can be skipped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.GUI2D;
using SpyderSetupInfo;
using Shared.Input;

namespace SpyderFrontend
{
    public class CompanyLogoScreen : SpyderScreen
    {
        /// <summary>
        /// Phase lengths in seconds; Update sums them, so the whole sequence lasts 4 seconds with
        /// these values.
        /// </summary>
        public const float FadeInTime = 1.0f;
        public const float FullColorTime = 2.0f;
        public const float FadeOutTime = 1.0f;

        private float timer;

        public CompanyLogoScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect,
                                 BackgroundScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, "Logo Screen", backgroundScene)
        {
        }

        public override void LoadResources()
        {
            base.LoadResources();

            // Load Images
            BackgroundImage = ContentManager.Load<Texture2D>("LordeTiaLogo/LordeTia-Logo-Xbox");

            // Activate replaces this opaque black mask with a fully transparent one, so the image
            // starts hidden.
            BackgroundImageColorMask = Color.Black;
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            // Restarting the timer here lets the fade replay every time the screen is activated.
            timer = 0;
            BackgroundImageColorMask = new Color(0,0,0,0);
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        protected override void RegisterCallbacks()
        {
            InputManager.KeyReleasedEvent += OnKeyReleasedEvent;
            InputManager.AGamePadButtonReleasedEvent += OnGamePadButtonReleased;
            InputManager.BGamePadButtonReleasedEvent += OnGamePadButtonReleased;
            InputManager.XGamePadButtonReleasedEvent += OnGamePadButtonReleased;
            InputManager.YGamePadButtonReleasedEvent += OnGamePadButtonReleased;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadButtonReleased;
            InputManager.StartGamePadButtonReleasedEvent += OnGamePadButtonReleased;
        }

        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= OnKeyReleasedEvent;
            InputManager.AGamePadButtonReleasedEvent -= OnGamePadButtonReleased;
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadButtonReleased;
            InputManager.XGamePadButtonReleasedEvent -= OnGamePadButtonReleased;
            InputManager.YGamePadButtonReleasedEvent -= OnGamePadButtonReleased;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadButtonReleased;
            InputManager.StartGamePadButtonReleasedEvent -= OnGamePadButtonReleased;
        }

        public event ScreenEventDelegate ScreenFinishedEvent;

        public override void Update(float elapsedInSecs)
        {
            timer += elapsedInSecs;

            // After the full 4 seconds the image is hidden and the event fires; the timer keeps
            // growing, so this branch and the event repeat on each later Update for as long as the
            // screen is updated.
            if (timer >= FadeInTime + FullColorTime + FadeOutTime)
            {
                BackgroundImageColorMask = new Color(0, 0, 0, 0);

                if (ScreenFinishedEvent != null)
                {
                    ScreenFinishedEvent(this);
                }
            }
            else if (timer >= (FadeInTime + FullColorTime))
            {
                // Fade-out: at timer 3.5, alpha is 1 - (3.5 - 1 - 2) / 1 = 0.5. All four channels
                // get the same value, matching the premultiplied alpha SpriteBatch blends with by
                // default.
                float alpha = 1.0f - (timer - FadeInTime - FullColorTime) / FadeOutTime;
                BackgroundImageColorMask = new Color(alpha, alpha, alpha, alpha);
            }
            else if (timer >= FadeInTime)
            {
                BackgroundImageColorMask = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
            else
            {
                // Fade-in: at timer 0.25 the mask is 0.25 in every channel.
                float alpha = (timer / FadeInTime);
                BackgroundImageColorMask = new Color(alpha, alpha, alpha, alpha);
            }
        }

        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            // The image is drawn at the top-left corner at its own size, not scaled to the window,
            // so the cleared black shows wherever it does not reach.
            GraphicsDevice.SetRenderTarget(finalRenderTarget);
            GraphicsDevice.Clear(Color.Black);

            SpriteBatch.Begin();
            SpriteBatch.Draw(BackgroundImage, new Vector2(0,0), BackgroundImageColorMask);
            SpriteBatch.End();
        }

        public void OnKeyReleasedEvent(object sender, KeyEventArgs args)
        {
            if (ScreenFinishedEvent != null)
            {
                ScreenFinishedEvent(this);
            }
        }

        /// <summary>
        /// Gamepad releases are not filtered by player index, so a button on any pad skips the
        /// logo.
        /// </summary>
        public void OnGamePadButtonReleased(object sender, GamePadEventArgs args)
        {
            if (ScreenFinishedEvent != null)
            {
                ScreenFinishedEvent(this);
            }
        }
    }
}
