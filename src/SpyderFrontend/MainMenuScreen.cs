/*
 * Builds the front-end main menu: a title label and a column of text buttons, each of which raises
 * its own screen event so the caller can decide where to go next. The constructor lays out the
 * controls, and Activate resets focus to the first game button. The base class is expected to call
 * RegisterCallbacks and UnregisterCallbacks to attach and detach the input and button handlers. Up
 * and down input from FocusManagement moves focus through the Controls list with wrap-around.
 * Escape, or the B or Back pad button, raises ExitEvent, but only from the input device that
 * activated the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Shared.Graphics;
using Shared.Input;
using Shared.GUI2D;

using Logic;
using SpyderSetupInfo;

namespace SpyderFrontend
{
    /// <summary>
    /// A menu screen that raises navigation events without acting on them; subscribers to the GoTo
    /// events and ExitEvent perform the screen change.
    /// </summary>
    public class MainMenuScreen : SpyderScreen
    {
        private GameSetupInfo setupInfo;

        /// <summary>
        /// Created over the same InputManager as the screen; it supplies the up and down callbacks
        /// that drive OnSelectPrevControl and OnSelectNextControl.
        /// </summary>
        private FocusManagement focusManagement;
        private ShadowTextButton normalGameButton;
        private ShadowTextButton timeTrialButton;
        private ShadowTextButton coopGameButton;
        private ShadowTextButton optionsButton;
        private ShadowTextButton helpButton;
        private ShadowTextButton creditsButton;
        private ShadowTextButton exitButton;

        public event ScreenEventDelegate GoToNormalGameEvent;
        public event ScreenEventDelegate GoToTimeTrialEvent;
        public event ScreenEventDelegate GoToCoopGameEvent;
        public event ScreenEventDelegate GoToOptionsEvent;
        public event ScreenEventDelegate GoToHelpEvent;
        public event ScreenEventDelegate GoToCreditsEvent;
        public event ScreenEventDelegate ExitEvent;

        /// <summary>
        /// Buttons are positioned by normalized coordinates, where 0.5 on x centres them; the label
        /// sits at 0.15 and the buttons start at 0.3.
        /// </summary>
        public MainMenuScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, BackgroundScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, "Main Menu", backgroundScene)
		{
            this.setupInfo = setupInfo;
            // Main Menu
            ShadowTextLabel mainMenuLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", "Main Menu", Color.White, Color.Black, 2, new Vector2(0.5f, 0.15f), GUILocation.Center);
            AddControl(mainMenuLabel);

            // These three scales and three colours are shared by every button, so changing one
            // entry restyles the whole menu.
            float[] scales = { 1.0f, 1.5f, 1.25f };
            Color[] colors = { Color.White, Color.LightBlue, Color.Blue };

            // Each button is placed 0.08 below the previous one, so the five buttons after the
            // first land at 0.38, 0.46, 0.54, 0.62 and 0.70.
            float yPos = 0.3f;
            normalGameButton = new ShadowTextButton(this, "Fonts/FrontendBigFont", "Adventure Game", scales, colors, new Vector2(0.5f, yPos), GUILocation.Center);
            normalGameButton.AnimateScale = true;
            AddControl(normalGameButton);
            yPos += 0.08f;
            // Time Trial
            timeTrialButton = new ShadowTextButton(this, "Fonts/FrontendBigFont", "Time Trial", scales, colors, new Vector2(0.5f, yPos), GUILocation.Center);
            timeTrialButton.AnimateScale = true;
            // This button is still added and laid out, so its slot stays reserved in the column
            // even though it starts disabled.
            timeTrialButton.Enabled = false;
            AddControl(timeTrialButton);
            yPos += 0.08f;

            // Options
            optionsButton = new ShadowTextButton(this, "Fonts/FrontendBigFont", "Options", scales, colors, new Vector2(0.5f, yPos), GUILocation.Center);
            optionsButton.AnimateScale = true;
            AddControl(optionsButton);
            yPos += 0.08f;

            // How to play
            helpButton = new ShadowTextButton(this, "Fonts/FrontendBigFont", "How to Play", scales, colors, new Vector2(0.5f, yPos), GUILocation.Center);
            helpButton.AnimateScale = true;
            AddControl(helpButton);
            yPos += 0.08f;

            // Credits
            creditsButton = new ShadowTextButton(this, "Fonts/FrontendBigFont", "Credits", scales, colors, new Vector2(0.5f, yPos), GUILocation.Center);
            creditsButton.AnimateScale = true;
            AddControl(creditsButton);
            yPos += 0.08f;

            // Exit
            exitButton = new ShadowTextButton(this, "Fonts/FrontendBigFont", "Exit", scales, colors, new Vector2(0.5f, yPos), GUILocation.Center);
            exitButton.AnimateScale = true;
            AddControl(exitButton);

            // Created after the controls are added, and held for the screen's lifetime, so
            // RegisterCallbacks can switch its handlers on and off.
            focusManagement = new FocusManagement(inputManager);
        }

        /// <summary>
        /// Runs each time the screen becomes current, so focus is reset rather than carried over
        /// from the last visit.
        /// </summary>
        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);
            // Limits focus input to the device type that opened the menu, matching the checks in
            // OnKeyReleased and OnGamePadGoBackEvent.
            focusManagement.RestrictInputType(true, inputType);

            // Exactly one button is left focused; OnSelectNext and OnSelectPrev take the last
            // focused control they find, so a stale second focus would change where navigation
            // starts.
            normalGameButton.GainFocus();
            timeTrialButton.LoseFocus();
            optionsButton.LoseFocus();
            helpButton.LoseFocus();
            creditsButton.LoseFocus();
            exitButton.LoseFocus();
            // The co-op button is optional; when present it is disabled and unfocused on every
            // activation.
            if (coopGameButton != null)
            {
                coopGameButton.Enabled = false;
                coopGameButton.LoseFocus();
            }
        }
        public override void Deactivate()
        {
            base.Deactivate();
        }
        protected override void RegisterCallbacks()
        {
            this.focusManagement.RegisterCallbacks(true);
            this.focusManagement.UseUpAndDownControls(true, OnSelectPrevControl, OnSelectNextControl);
            this.InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);
            // The B button and the Back button share one handler, so either one leaves the menu.
            this.InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            this.InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            // Buttons
            this.normalGameButton.ButtonPressedEvent += new OnButtonPressed(OnNormalGameEvent);
            this.timeTrialButton.ButtonPressedEvent += new OnButtonPressed(OnTimeTrialEvent);
            this.optionsButton.ButtonPressedEvent += new OnButtonPressed(OnOptionsEvent);
            this.helpButton.ButtonPressedEvent += new OnButtonPressed(OnHelpEvent);
            this.creditsButton.ButtonPressedEvent += new OnButtonPressed(OnCreditsEvent);
            this.exitButton.ButtonPressedEvent += new OnButtonPressed(OnExitEvent);
            if (coopGameButton != null)
                this.coopGameButton.ButtonPressedEvent += new OnButtonPressed(OnCoopGameEvent);
        }
        /// <summary>
        /// Mirrors RegisterCallbacks line for line. Removing a freshly built delegate still
        /// detaches the earlier one, because C# delegate equality compares the target and the
        /// method.
        /// </summary>
        protected override void UnregisterCallbacks()
        {
            this.focusManagement.RegisterCallbacks(false);
            this.focusManagement.UseUpAndDownControls(false, OnSelectPrevControl, OnSelectNextControl);
            this.InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);
            this.InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            this.InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            // Buttons
            this.normalGameButton.ButtonPressedEvent -= new OnButtonPressed(OnNormalGameEvent);
            this.timeTrialButton.ButtonPressedEvent -= new OnButtonPressed(OnTimeTrialEvent);
            this.optionsButton.ButtonPressedEvent -= new OnButtonPressed(OnOptionsEvent);
            this.helpButton.ButtonPressedEvent -= new OnButtonPressed(OnHelpEvent);
            this.creditsButton.ButtonPressedEvent -= new OnButtonPressed(OnCreditsEvent);
            this.exitButton.ButtonPressedEvent -= new OnButtonPressed(OnExitEvent);
            if (coopGameButton != null)
                this.coopGameButton.ButtonPressedEvent -= new OnButtonPressed(OnCoopGameEvent);
        }

        /// <summary>
        /// Moves focus forward to the next control that allows game pad iteration, wrapping from
        /// the end of Controls to the start.
        /// </summary>
        public void OnSelectNextControl()
        {
            IControl sel = null;
            // The loop does not stop early, so if several controls report focus, the last one in
            // list order is used.
            foreach (IControl control in this.Controls)
            {
                if (control.Focus)
                    sel = control;
            }
            // With nothing focused, for example after a full scan found no eligible control, focus
            // falls back to the first game button.
            if (sel == null)
            {
                normalGameButton.GainFocus();
                return;
            }

            int selIndex = this.GetControlIndex(sel);

            sel.LoseFocus();
            // Modulo wraps the index; with 7 controls and focus at index 6, (6 + 1) % 7 gives 0.
            selIndex = (selIndex + 1) % this.Controls.Count;
            int orig = selIndex;
            // Scans at most one full lap, starting at orig. If no control qualifies, nothing is
            // focused on return, because sel has already lost focus.
            do
            {
                IControl control = this.GetControl(selIndex);
                if (control != null)
                {
                    if (control.IterateOverItWithTheGamePad)
                    {
                        control.GainFocus();
                        return;
                    }
                }
                selIndex = (selIndex + 1) % this.Controls.Count;

            } while (selIndex != orig);
        }

        /// <summary>
        /// The backward twin of OnSelectNextControl, with the same fallback and the same one-lap
        /// limit.
        /// </summary>
        public void OnSelectPrevControl()
        {
            IControl sel = null;
            foreach (IControl control in this.Controls)
            {
                if (control.Focus)
                    sel = control;
            }
            if (sel == null)
            {
                normalGameButton.GainFocus();
                return;
            }

            int selIndex = this.GetControlIndex(sel);

            sel.LoseFocus();
            // Stepping back from index 0 jumps to Count - 1; with 7 controls that is 6.
            selIndex = (selIndex == 0) ? this.Controls.Count - 1 : selIndex - 1;
            int orig = selIndex;
            do
            {
                IControl control = this.GetControl(selIndex);
                if (control != null)
                {
                    if (control.IterateOverItWithTheGamePad)
                    {
                        control.GainFocus();
                        return;
                    }
                }
                selIndex = (selIndex == 0) ? this.Controls.Count - 1 : selIndex - 1;

            } while (selIndex != orig);
        }

        /// <summary>
        /// Escape is only honoured while the keyboard is the active input type.
        /// </summary>
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            if (this.activeInputType != InputType.Keyboard)
                return;

            if (args.key == Keys.Escape)
            {
                if (ExitEvent != null)
                    ExitEvent(this);
            }
        }
        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // The enum's numeric value is compared with the pad's player index, so only the pad
            // that activated the screen can exit it.
            if ((int)this.activeInputType != (int)args.playerIndex)
                return;

            if (ExitEvent != null)
                ExitEvent(this);
        }

        /// <summary>
        /// Each button handler forwards to its event with this screen as sender, and the null check
        /// skips events that have no subscribers.
        /// </summary>
        public void OnNormalGameEvent(object sender, System.EventArgs args)
        {
            if (GoToNormalGameEvent != null)
                GoToNormalGameEvent(this);
        }
        public void OnTimeTrialEvent(object sender, System.EventArgs args)
        {
            if (GoToTimeTrialEvent != null)
                GoToTimeTrialEvent(this);
        }
        public void OnCoopGameEvent(object sender, System.EventArgs args)
        {
            if (GoToCoopGameEvent != null)
                GoToCoopGameEvent(this);
        }
        public void OnOptionsEvent(object sender, System.EventArgs args)
        {
            if (GoToOptionsEvent != null)
                GoToOptionsEvent(this);
        }
        public void OnHelpEvent(object sender, System.EventArgs args)
        {
            if (GoToHelpEvent != null)
                GoToHelpEvent(this);
        }
        public void OnCreditsEvent(object sender, System.EventArgs args)
        {
            if (GoToCreditsEvent != null)
                GoToCreditsEvent(this);
        }
        public void OnExitEvent(object sender, System.EventArgs args)
        {
            if (ExitEvent != null)
                ExitEvent(this);
        }

    }
}
