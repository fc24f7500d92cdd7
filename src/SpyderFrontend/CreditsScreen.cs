/*
 * Shows a credits page of centred text labels and returns to the main menu through the
 * GoBackToMainMenu event. Activate picks a back prompt to match the input type: the mouse gets a
 * clickable button, while keyboard and gamepad get a text label in the same spot. Escape, the
 * active pad's B or Back button, or the back button each raise the event. The keyboard and pad
 * handlers first check that their device is the active input type.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using Shared.Graphics;
using Shared.GUI2D;
using Shared.Utils;
using Shared.Input;

using SpyderSetupInfo;

namespace SpyderFrontend
{
    public class CreditsScreen: SpyderScreen
    {
        private GameSetupInfo setupInfo;
        ShadowTextLabel backLabel;
        Button backButton;

        public event ScreenEventDelegate GoBackToMainMenu;

        public CreditsScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect,
            GameSetupInfo setupInfo, BackgroundScene backgroundScene) : 
            base(content, graphics, spriteBatch, inputManager, windowRect, "Credits", backgroundScene)
        {
            this.setupInfo = setupInfo;

            ShadowTextLabel tempLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", "Credits", 
                Color.White, Color.Black, 2, new Vector2(0.5f, 0.075f), GUILocation.Center);
            base.AddControl(tempLabel);

            string fontName = "Fonts/FrontendBigFont";
            ShadowTextLabel roleLabel = new ShadowTextLabel(this, fontName, "Pat Morgan - Code, Art and Game Direction",
                Color.White, Color.Black, 2, new Vector2(0.5f, 0.175f), GUILocation.Center);
            ShadowTextLabel dev1Label = new ShadowTextLabel(this, fontName, "Sam Keller - Design, PR and QA",
                Color.White, Color.Black, 2, new Vector2(0.5f, 0.25f), GUILocation.Center);
            ShadowTextLabel dev2Label = new ShadowTextLabel(this, fontName, "Robin Hale - Music",
                Color.White, Color.Black, 2, new Vector2(0.5f, 0.325f), GUILocation.Center);
            base.AddControl(roleLabel);
            base.AddControl(dev1Label);
            base.AddControl(dev2Label);

            ShadowTextLabel urlLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", "http://www.bluefin-studio.example",
                Color.White, Color.Black, 2, new Vector2(0.5f, 0.81f), GUILocation.Center);
            base.AddControl(urlLabel);

            ShadowTextLabel studioLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", "Bluefin Studio",
                Color.White, Color.Black, 2, new Vector2(0.5f, 0.2f), GUILocation.Center);
            base.AddControl(studioLabel);

            // The three credit lines are pushed down by 0.15 after creation, so their final Y
            // values are 0.325, 0.4 and 0.475. That puts them below the studio label at Y 0.2
            // instead of overlapping it.
            roleLabel.Pos = new Vector2(roleLabel.Pos.X, roleLabel.Pos.Y + 0.15f);
            dev1Label.Pos = new Vector2(dev1Label.Pos.X, dev1Label.Pos.Y + 0.15f);
            dev2Label.Pos = new Vector2(dev2Label.Pos.X, dev2Label.Pos.Y + 0.15f);
            // Moves this label from its initial Y of 0.81 to 0.65, below the last credit line at
            // 0.475 and above the back prompt at 0.9.
            urlLabel.Pos = new Vector2(0.5f, 0.65f);

            // This starting text is overwritten in Activate, which sets it for the active input
            // type.
            backLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", "B to Go Back", Color.LightBlue, Color.Black, 2, new Vector2(0.5f, 0.9f), GUILocation.Center);
            base.AddControl(backLabel);

            // the mouse presses the back button, shown in place of the label
            backButton = new ShadowTextButton(this, "Fonts/FrontendBigFont", "Press here to Go Back", new float[] { 1.0f, 1.25f, 1.1f },
                new Color[] { Color.LightBlue, Color.White, Color.Blue }, new Vector2(0.5f, 0.9f), GUILocation.Center);
            // The button and backLabel share position (0.5, 0.9), and Activate keeps exactly one
            // of them visible.
            base.AddControl(backButton);
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            // Keyboard gets the Escape prompt and mouse gets the button wording. Every other input
            // type falls to the else branch and gets the B prompt.
            if (inputType == InputType.Keyboard)
            {
                backLabel.Text = "Esc to Go Back";
            }
            else if (inputType == InputType.Mouse)
            {
                backLabel.Text = "Press here to Go Back";
            }
            else
            {
                backLabel.Text = "B to Go Back";
            }
            // Visibility is set after the text. With Mouse the label still receives text, but it
            // is hidden and the button shows instead.
            backButton.Visible = inputType == InputType.Mouse;
            backLabel.Visible = !backButton.Visible;
        }

        protected override void RegisterCallbacks()
        {
            // Every handler added here is removed with a matching new delegate in
            // UnregisterCallbacks. Delegate removal compares target and method, so the pairs
            // cancel.
            InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);

            InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            backButton.ButtonPressedEvent += new OnButtonPressed(OnBackButtonPressed);
        }

        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);

            InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            backButton.ButtonPressedEvent -= new OnButtonPressed(OnBackButtonPressed);
        }

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Key releases are ignored unless the keyboard is the active input type, and only
            // Escape raises the event.
            if (activeInputType != InputType.Keyboard)
                return;

            if (args.key == Keys.Escape)
            {
                if (GoBackToMainMenu != null)
                    GoBackToMainMenu(this);
            }
        }

        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // Compares the active InputType's integer with the pad's PlayerIndex, so gamepad input
            // types must share numbering with PlayerIndex. For example, an active type with value
            // 0 accepts only PlayerIndex.One, whose value is 0; presses from other pads are
            // ignored.
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            if (GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }

        /// <summary>
        /// There is no input-type check here; the button is the mouse path and is shown only while
        /// Mouse is active.
        /// </summary>
        public void OnBackButtonPressed(object sender, EventArgs args)
        {
            if (GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }
    }
}
