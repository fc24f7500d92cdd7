using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Shared.Input;

namespace Shared.GUI2D
{
    public delegate void OnButtonPressed(object sender, EventArgs args);

    /// <summary>
    /// A button with an image for each of its states. Enter or the pad's A button press it
    /// while it has the focus; the mouse presses it by clicking on it.
    /// </summary>
    public class Button : Control
    {
        protected string[] imageNames;
        protected Texture2D[] images;
        protected GUIButtonState buttonState = GUIButtonState.NotSelected;

        protected bool animateScale;
        protected float animationAmount = 0.1f;
        protected float animationPeriod = 1.0f;

        private bool mousePressed;

        public event OnButtonPressed ButtonPressedEvent;

        #region Properties
        public Texture2D[] Images
        {
            get { return images; }
        }

        /// <summary>
        /// A button is active when it is visible and enabled
        /// </summary>
        public bool Active
        {
            get { return visible && enabled; }
        }

        /// <summary>
        /// The inputs that may press the button; all of them when null
        /// </summary>
        public List<InputType> ValidInputTypes { get; set; }

        public override bool IterateOverItWithTheGamePad
        {
            get { return Active; }
        }
        #endregion

        public Button(Screen screen, string[] imageNames, Vector2 pos)
            : this(screen, imageNames, pos, GUILocation.LeftUp)
        {
        }

        public Button(Screen screen, string[] imageNames, Vector2 pos, GUILocation location)
            : base(screen, pos, location)
        {
            this.imageNames = imageNames;
        }

        #region Public Methods
        /// <summary>
        /// Makes the button pulse by that share of its size, once each period, while it has the focus
        /// </summary>
        public void SetAnimationScale(bool animate, float amount, float period)
        {
            animateScale = animate;
            animationAmount = amount;
            animationPeriod = period;
        }

        public override void LoadResources()
        {
            if (imageNames == null)
                return;

            images = new Texture2D[imageNames.Length];
            for (int i = 0; i < imageNames.Length; ++i)
                images[i] = screen.ContentManager.Load<Texture2D>(imageNames[i]);
        }

        public override void HookInput(bool hook)
        {
            if (hook)
            {
                screen.InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);
                screen.InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent(OnAButtonReleased);
            }
            else
            {
                screen.InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);
                screen.InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent(OnAButtonReleased);
            }
        }

        /// <summary>
        /// Follows the mouse: hovering, pressing and releasing the click on the button
        /// </summary>
        public override void Update(float elapsedInSecs)
        {
            MouseState mouse = screen.InputManager.MouseState;
            Point point = ToWindowPoint(mouse.X, mouse.Y);
            bool over = Active && PointInButton(point.X, point.Y);
            bool pressed = over && mouse.LeftButton == ButtonState.Pressed;

            if (mousePressed && over && !pressed)
                Press(InputType.Mouse, false);
            mousePressed = pressed;

            if (pressed)
                buttonState = GUIButtonState.Selected;
            else if (over || focus)
                buttonState = GUIButtonState.MouseOver;
            else
                buttonState = GUIButtonState.NotSelected;
        }

        public override void Render(float elapsedInSecs)
        {
            if (!visible || images == null)
                return;

            Texture2D image = images[(int)buttonState];
            screen.SpriteBatch.Draw(image, TopLeft(new Vector2(image.Width, image.Height)),
                enabled ? Color.White : Color.Gray);
        }

        /// <summary>
        /// Whether the point, in the pixels of the screen's window, is on the button
        /// </summary>
        public virtual bool PointInButton(int x, int y)
        {
            if (images == null)
                return false;

            return Contains(new Vector2(images[0].Width, images[0].Height), x, y);
        }
        #endregion

        #region Event handlers
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            if (args.key == Keys.Enter)
                Press(InputType.Keyboard, true);
        }

        public void OnAButtonReleased(object sender, GamePadEventArgs args)
        {
            Press((InputType)args.playerIndex, true);
        }
        #endregion

        #region Protected Methods
        protected bool Contains(Vector2 size, int x, int y)
        {
            Vector2 topLeft = TopLeft(size);
            return x >= topLeft.X && y >= topLeft.Y && x < topLeft.X + size.X && y < topLeft.Y + size.Y;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Raises the pressed event when the button, on the active screen, takes that input
        /// </summary>
        private void Press(InputType inputType, bool needsFocus)
        {
            if (!screen.Active || !Active || (needsFocus && !focus))
                return;
            if (ValidInputTypes != null && !ValidInputTypes.Contains(inputType))
                return;

            if (ButtonPressedEvent != null)
                ButtonPressedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Turns a point of the game window into the pixels of the screen's window, which
        /// is shown scaled to fit the game window
        /// </summary>
        private Point ToWindowPoint(int x, int y)
        {
            Rectangle window = screen.WindowRect;
            int backBufferWidth = screen.GraphicsDevice.PresentationParameters.BackBufferWidth;
            int backBufferHeight = screen.GraphicsDevice.PresentationParameters.BackBufferHeight;
            float scale = Math.Min((float)backBufferWidth / window.Width, (float)backBufferHeight / window.Height);

            return new Point((int)((x - (backBufferWidth - window.Width * scale) / 2) / scale),
                             (int)((y - (backBufferHeight - window.Height * scale) / 2) / scale));
        }
        #endregion
    }

    /// <summary>
    /// A button drawn as a text, at the scale and colour of its state
    /// </summary>
    public class ShadowTextButton : Button
    {
        private string fontName;
        private SpriteFont font;
        private string text;
        private float[] scales;
        private Color[] colors;
        private float animationTime;

        public bool AnimateScale
        {
            get { return animateScale; }
            set { animateScale = value; }
        }

        public ShadowTextButton(Screen screen, string fontName, string text, float[] scales, Color[] colors,
            Vector2 pos, GUILocation location)
            : base(screen, null, pos, location)
        {
            this.fontName = fontName;
            this.text = text;
            this.scales = scales;
            this.colors = colors;
        }

        public override void LoadResources()
        {
            font = screen.ContentManager.Load<SpriteFont>(fontName);
        }

        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);
            animationTime = focus ? animationTime + elapsedInSecs : 0.0f;
        }

        public override void Render(float elapsedInSecs)
        {
            if (!visible)
                return;

            float scale = scales[(int)buttonState];
            if (animateScale && focus)
                scale *= 1.0f + animationAmount * (float)Math.Sin(MathHelper.TwoPi * animationTime / animationPeriod);

            Vector2 topLeft = TopLeft(font.MeasureString(text) * scale);
            Color color = enabled ? colors[(int)buttonState] : Color.Gray;
            screen.SpriteBatch.DrawString(font, text, topLeft + new Vector2(2), Color.Black, 0.0f, Vector2.Zero,
                scale, SpriteEffects.None, 0.0f);
            screen.SpriteBatch.DrawString(font, text, topLeft, color, 0.0f, Vector2.Zero,
                scale, SpriteEffects.None, 0.0f);
        }

        public override bool PointInButton(int x, int y)
        {
            return Contains(font.MeasureString(text) * scales[(int)GUIButtonState.NotSelected], x, y);
        }
    }
}
