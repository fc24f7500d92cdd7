/*
 * ComboBox shows one string from its options list, centred in a filled box whose size is a share
 * of the screen's window. HookInput wires a FocusManagement on the screen's input manager so that
 * left and right call ChangeSelection with -1 or 1. A step counts only while the box has the focus
 * and its screen is active, and it stops at either end of the list instead of wrapping. Each
 * change plays the optional sound and raises SelectedElementChangedEvent.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using Shared.Graphics;
using Shared.Utils;

namespace Shared.GUI2D
{
    /// <summary>
    /// Shows the selected one of its options in a box; while it has the focus, left and right
    /// step through the options.
    /// </summary>
    public class ComboBox : Control
    {
        private Vector2 size;
        private string fontName;
        private SpriteFont font;
        private Color boxColor;
        private Color textColor;
        private List<string> options;
        private int selectedIndex;
        private SoundEffect selectedElemChangedSound;
        private FocusManagement focusManagement;

        public event EventHandler SelectedElementChangedEvent;

        #region Properties
        /// <summary>
        /// The name of the sound played when the selection changes
        /// </summary>
        public string SelectedElemChangedSound { get; set; }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            // Setting clamps to the list, so 7 with three options becomes 2; it neither plays the
            // sound nor raises the event.
            set { selectedIndex = MathHelper.Clamp(value, 0, options.Count - 1); }
        }

        public string SelectedElement
        {
            get { return options[selectedIndex]; }
        }

        public List<string> Options
        {
            get { return options; }
        }

        /// <summary>
        /// Unlike Button, this is true even when the box is hidden or disabled.
        /// </summary>
        public override bool IterateOverItWithTheGamePad
        {
            get { return true; }
        }
        #endregion

        public ComboBox(Screen screen, Vector2 pos, Vector2 size, string fontName, Color boxColor, Color textColor,
            List<string> options)
            : base(screen, pos, GUILocation.LeftUp)
        {
            this.size = size;
            this.fontName = fontName;
            this.boxColor = boxColor;
            this.textColor = textColor;
            this.options = options;
            this.focusManagement = new FocusManagement(screen.InputManager);
        }

        #region Public Methods
        public override void LoadResources()
        {
            font = screen.ContentManager.Load<SpriteFont>(fontName);
            // The sound name must be set before LoadResources runs; setting it afterwards has no
            // effect.
            if (SelectedElemChangedSound != null)
                selectedElemChangedSound = MusicSelector.LoadSound(SelectedElemChangedSound);
        }

        public override void HookInput(bool hook)
        {
            focusManagement.RegisterCallbacks(hook);
            // The same hook flag adds or removes both the input callbacks and the left and right
            // delegates, so they are attached and detached together.
            focusManagement.UseLeftAndRightControls(hook, OnSelectPreviousElement, OnSelectNextElement);
        }

        public override void Render(float elapsedInSecs)
        {
            if (!visible)
                return;

            // For example, a size of 0.25 by 0.1 on a 1280x720 window gives a box of 320x72
            // pixels.
            Vector2 pixelSize = new Vector2(size.X * screen.WindowRect.Width, size.Y * screen.WindowRect.Height);
            Vector2 topLeft = TopLeft(pixelSize);
            screen.SpriteBatch.Draw(PlainColorTexture.PlainTexture,
                new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)pixelSize.X, (int)pixelSize.Y),
                focus ? Color.LightBlue : boxColor);

            // The arrows shown while focused widen the text, and centring keeps it balanced within
            // the box.
            string text = focus ? "<  " + SelectedElement + "  >" : SelectedElement;
            Vector2 textSize = font.MeasureString(text);
            screen.SpriteBatch.DrawString(font, text, topLeft + (pixelSize - textSize) * 0.5f, textColor);
        }
        #endregion

        #region Event handlers
        public void OnSelectPreviousElement()
        {
            ChangeSelection(-1);
        }

        public void OnSelectNextElement()
        {
            ChangeSelection(1);
        }
        #endregion

        /// <summary>
        /// Steps the selection, when this box has the focus on the active screen
        /// </summary>
        private void ChangeSelection(int step)
        {
            // Clamping first turns a step past either end into no change, so index 0 with step -1
            // returns without sound or event.
            int newIndex = MathHelper.Clamp(selectedIndex + step, 0, options.Count - 1);
            if (!focus || !screen.Active || newIndex == selectedIndex)
                return;

            selectedIndex = newIndex;
            if (selectedElemChangedSound != null)
                selectedElemChangedSound.Play();
            if (SelectedElementChangedEvent != null)
                SelectedElementChangedEvent(this, EventArgs.Empty);
        }
    }
}
