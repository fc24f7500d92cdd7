using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.GUI2D
{
    #region Enums
    /// <summary>
    /// What a control's position stands for: its top-left corner or its centre
    /// </summary>
    public enum GUILocation
    {
        LeftUp = 0,
        Center
    }

    /// <summary>
    /// The state of a button: it picks its image, size, scale and colour
    /// </summary>
    public enum GUIButtonState
    {
        NotSelected = 0,
        MouseOver,
        Selected
    }
    #endregion

    /// <summary>
    /// Anything a screen holds, renders and updates
    /// </summary>
    public interface IControl
    {
        bool Focus { get; }
        bool IterateOverItWithTheGamePad { get; }

        void LoadResources();
        void Update(float elapsedInSecs);
        void Render(float elapsedInSecs);
        void GainFocus();
        void LoseFocus();

        /// <summary>
        /// Starts or stops listening to the input, as its screen is activated or deactivated
        /// </summary>
        void HookInput(bool hook);
    }

    /// <summary>
    /// The base of the controls: a position given as a share of the screen's window
    /// </summary>
    public abstract class Control : IControl
    {
        protected Screen screen;
        protected Vector2 pos;
        protected GUILocation location;
        protected bool visible = true;
        protected bool enabled = true;
        protected bool focus;

        #region Properties
        public Vector2 Pos
        {
            get { return pos; }
            set { pos = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public bool Focus
        {
            get { return focus; }
        }

        public virtual bool IterateOverItWithTheGamePad
        {
            get { return false; }
        }
        #endregion

        protected Control(Screen screen, Vector2 pos, GUILocation location)
        {
            this.screen = screen;
            this.pos = pos;
            this.location = location;
        }

        #region Public Methods
        public virtual void LoadResources()
        {
        }

        public virtual void Update(float elapsedInSecs)
        {
        }

        public abstract void Render(float elapsedInSecs);

        public virtual void GainFocus()
        {
            focus = true;
        }

        public virtual void LoseFocus()
        {
            focus = false;
        }

        public virtual void HookInput(bool hook)
        {
        }
        #endregion

        /// <summary>
        /// The top-left corner in pixels of something of that size placed at this control's position
        /// </summary>
        protected Vector2 TopLeft(Vector2 size)
        {
            Rectangle window = screen.WindowRect;
            Vector2 topLeft = new Vector2(window.X + window.Width * pos.X, window.Y + window.Height * pos.Y);
            if (location == GUILocation.Center)
                topLeft -= size * 0.5f;
            return topLeft;
        }
    }

    /// <summary>
    /// A control that draws a texture at its own size
    /// </summary>
    public class Label : Control
    {
        private string textureName;

        public Texture2D Texture { get; set; }

        public Label(Screen screen, string textureName, Vector2 pos)
            : this(screen, textureName, pos, GUILocation.LeftUp)
        {
        }

        public Label(Screen screen, string textureName, Vector2 pos, GUILocation location)
            : base(screen, pos, location)
        {
            this.textureName = textureName;
        }

        public override void LoadResources()
        {
            Texture = screen.ContentManager.Load<Texture2D>(textureName);
        }

        public override void Render(float elapsedInSecs)
        {
            if (!visible || !enabled || Texture == null)
                return;

            screen.SpriteBatch.Draw(Texture, TopLeft(new Vector2(Texture.Width, Texture.Height)), Color.White);
        }
    }

    /// <summary>
    /// A control that draws a text over its shadow
    /// </summary>
    public class ShadowTextLabel : Control
    {
        private string fontName;
        private SpriteFont font;
        private Color color;
        private Color shadowColor;
        private int shadowOffset;

        public string Text { get; set; }

        public ShadowTextLabel(Screen screen, string fontName, string text, Color color, Color shadowColor,
            int shadowOffset, Vector2 pos)
            : this(screen, fontName, text, color, shadowColor, shadowOffset, pos, GUILocation.LeftUp)
        {
        }

        public ShadowTextLabel(Screen screen, string fontName, string text, Color color, Color shadowColor,
            int shadowOffset, Vector2 pos, GUILocation location)
            : base(screen, pos, location)
        {
            this.fontName = fontName;
            this.Text = text;
            this.color = color;
            this.shadowColor = shadowColor;
            this.shadowOffset = shadowOffset;
        }

        public override void LoadResources()
        {
            font = screen.ContentManager.Load<SpriteFont>(fontName);
        }

        public override void Render(float elapsedInSecs)
        {
            if (!visible || !enabled || string.IsNullOrEmpty(Text))
                return;

            Vector2 topLeft = TopLeft(font.MeasureString(Text));
            screen.SpriteBatch.DrawString(font, Text, topLeft + new Vector2(shadowOffset), shadowColor);
            screen.SpriteBatch.DrawString(font, Text, topLeft, color);
        }
    }
}
