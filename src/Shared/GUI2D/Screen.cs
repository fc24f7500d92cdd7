using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Shared.Input;

namespace Shared.GUI2D
{
    /// <summary>
    /// A screen holds a set of controls, loads, updates and renders them over its background
    /// image and listens to the input while it is active.
    /// </summary>
    public class Screen
    {
        private List<IControl> controls = new List<IControl>();

        #region Properties
        public ContentManager ContentManager { get; private set; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        public SpriteBatch SpriteBatch { get; private set; }
        public InputManager InputManager { get; private set; }
        public Rectangle WindowRect { get; private set; }
        public string Name { get; private set; }
        public Texture2D BackgroundImage { get; set; }
        public Color BackgroundImageColorMask { get; set; }
        public bool Active { get; private set; }

        /// <summary>
        /// The controls in the order they were added
        /// </summary>
        public List<IControl> Controls
        {
            get { return controls; }
        }
        #endregion

        public Screen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
            InputManager inputManager, Rectangle windowRect, string name)
        {
            ContentManager = content;
            GraphicsDevice = graphics;
            SpriteBatch = spriteBatch;
            InputManager = inputManager;
            WindowRect = windowRect;
            Name = name;
            BackgroundImageColorMask = Color.White;
        }

        #region Controls
        public void AddControl(IControl control)
        {
            controls.Add(control);
        }

        /// <summary>
        /// The control at that index, or null
        /// </summary>
        public IControl GetControl(int index)
        {
            if (index < 0 || index >= controls.Count)
                return null;
            return controls[index];
        }

        public int GetControlIndex(IControl control)
        {
            return controls.IndexOf(control);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Makes the screen active: it registers its callbacks and hooks its controls to the input
        /// </summary>
        public virtual void Activate(InputType inputType)
        {
            Active = true;
            RegisterCallbacks();
            foreach (IControl control in controls)
                control.HookInput(true);
        }

        public virtual void Deactivate()
        {
            Active = false;
            UnregisterCallbacks();
            foreach (IControl control in controls)
                control.HookInput(false);
        }

        public virtual void LoadResources()
        {
            foreach (IControl control in controls)
                control.LoadResources();
        }

        public virtual void Update(float elapsedInSecs)
        {
            foreach (IControl control in controls)
                control.Update(elapsedInSecs);
        }

        public virtual void Render(float elapsedInSecs)
        {
            SpriteBatch.Begin();
            RenderBackground(elapsedInSecs);
            foreach (IControl control in controls)
                control.Render(elapsedInSecs);
            SpriteBatch.End();
        }

        public virtual void OnGamePadUpdateEvent(object sender, GamePadEventArgs args)
        {
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Draws the background image over the whole window, tinted by the color mask
        /// </summary>
        protected virtual void RenderBackground(float elapsedInSecs)
        {
            if (BackgroundImage != null)
                SpriteBatch.Draw(BackgroundImage, WindowRect, BackgroundImageColorMask);
        }

        protected virtual void RegisterCallbacks()
        {
        }

        protected virtual void UnregisterCallbacks()
        {
        }
        #endregion
    }
}
