/*
 * Builds the second "How to Play" page: a title, prompts for going back or forward, score and
 * score-multiplier help text beside two images, and a legend that pairs each power-up icon with a
 * caption. Activate sets the prompt wording for the active input type and shows either the text
 * prompts or the clickable buttons, which share the same two positions. RegisterCallbacks and
 * UnregisterCallbacks attach and detach the keyboard, gamepad and button handlers as matching
 * pairs. Each handler filters by input source and then raises GoBackToMainMenu or
 * GoToNextHelpScreen with this screen as the argument, leaving the actual screen change to whoever
 * subscribes.
 */
using System;
using Shared.Utils;
using Shared.GUI2D;
using SpyderSetupInfo;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Shared.Input;
using Microsoft.Xna.Framework.Input;

namespace SpyderFrontend
{
    /// <summary>
    /// Screen that never switches screens by itself; navigation happens only through its two
    /// events.
    /// </summary>
    public class HelpScreen2 : SpyderScreen
    {
        /// <summary>
        /// Prompt labels whose text Activate rewrites for the input type; they are shown for every
        /// input type except the mouse.
        /// </summary>
        private ShadowTextLabel backLabel;
        private ShadowTextLabel nextLabel;
        /// <summary>
        /// Declared as Button but built as ShadowTextButton; placed at the same spots as the prompt
        /// labels, (0.25, 0.9) and (0.75, 0.9), and visible only for mouse input.
        /// </summary>
        private Button backButton;
        private Button nextButton;

        /// <summary>
        /// Raised only after a null check, so with no subscriber a back or next request does
        /// nothing.
        /// </summary>
        public event ScreenEventDelegate GoBackToMainMenu;
        public event ScreenEventDelegate GoToNextHelpScreen;

        public HelpScreen2(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
                            InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, BackgroundScene backgroundScene) : 
                            base(content, graphics, spriteBatch, inputManager, windowRect, "How to Play", backgroundScene)
        {
            // Used for the help paragraphs and the power-up legend; the prompt labels and buttons
            // pass the same font path as a literal instead.
            string fontName = "Fonts/FrontendMediumFont";

            //add three static text labels
            ShadowTextLabel instructLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont",
                                                        "How to Play", Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.5f, 0.1f), GUILocation.Center);

            AddControl(instructLabel);

            //at the edges, label for back and to next screen
            backLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont",
                                                        "B to Go Back", Color.LightBlue,
                                                        Color.Black, 2,
                                                        new Vector2(0.25f, 0.9f), GUILocation.Center);
            // Starts with the gamepad wording; Activate overwrites it before the screen is in use.
            AddControl(backLabel);

            nextLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont",
                                                        "A to Next Screen", Color.LightBlue,
                                                        Color.Black, 2,
                                                        new Vector2(0.75f, 0.9f), GUILocation.Center);
            AddControl(nextLabel);

            //in their place, the buttons the mouse presses
            float[] sizes = new float[] { 1.0f, 1.25f, 1.1f };
            // Both buttons receive these same three-entry size and colour arrays, so they look and
            // react alike.
            Color[] colors = new Color[] { Color.LightBlue, Color.White, Color.Blue };
            backButton = new ShadowTextButton(this, "Fonts/FrontendMediumFont", "Press here to Go Back", sizes, colors,
                                                        new Vector2(0.25f, 0.9f), GUILocation.Center);
            AddControl(backButton);
            nextButton = new ShadowTextButton(this, "Fonts/FrontendMediumFont", "Press here to Next Screen", sizes, colors,
                                                        new Vector2(0.75f, 0.9f), GUILocation.Center);
            AddControl(nextButton);

            //Score Help Label
            Label scoreLabel = new Label(this, "Frontend/Labels/ScoreHelpLabel", new Vector2(0.6f, 0.155f));

            //Score Multiplier Help Label
            Label scoreMultiplier = new Label(this, "Frontend/Labels/ScoreMultiplierHelpLabel", new Vector2(0.1f, 0.4f));

            // The two images sit beside the text blocks that describe them: the score image to the
            // right of the first paragraph, the multiplier image to the left of the second.
            AddControl(scoreLabel);
            AddControl(scoreMultiplier);

            // First paragraph: four lines at x 0.1, stepping down 0.05 from y 0.15 to 0.3.
            ShadowTextLabel helpTextLine1 = new ShadowTextLabel(this, fontName, "Cover territory to get points.",
                                                        Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.1f, 0.15f));

            ShadowTextLabel helpTextLine2 = new ShadowTextLabel(this, fontName, "The bigger the area the more",
                                                        Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.1f, 0.2f));

            ShadowTextLabel helpTextLine3 = new ShadowTextLabel(this, fontName, "points you earn. If the area is big",
                                                        Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.1f, 0.25f));

            ShadowTextLabel helpTextLine4 = new ShadowTextLabel(this, fontName, "enough a power-up may appear",
                                                        Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.1f, 0.3f));

            // Each line must be added before its local variable is reused below; reassigning a
            // local does not remove a control that is already added.
            AddControl(helpTextLine1);
            AddControl(helpTextLine2);
            AddControl(helpTextLine3);
            AddControl(helpTextLine4);

            // Second paragraph reuses the four locals for new labels at x 0.4, from y 0.4 to 0.55,
            // to the right of the multiplier image at (0.1, 0.4).
            helpTextLine1 = new ShadowTextLabel(this, fontName, "The score multiplier increases the points",
                                                        Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.4f, 0.4f));

            helpTextLine2 = new ShadowTextLabel(this, fontName, "you earn. Killing enemies or walls increases",
                                                        Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.4f, 0.45f));

            helpTextLine3 = new ShadowTextLabel(this, fontName, "that value. It resets to x1 when an enemy",
                                                        Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.4f, 0.5f));

            helpTextLine4 = new ShadowTextLabel(this, fontName, "kills you",
                                                        Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.4f, 0.55f));

            AddControl(helpTextLine1);
            AddControl(helpTextLine2);
            AddControl(helpTextLine3);
            AddControl(helpTextLine4);


            // Legend heading is centred at y 0.67; the captions below form two columns at x 0.15
            // and 0.55, in rows at y 0.7, 0.75 and 0.8.
            ShadowTextLabel powerUpsLabel = new ShadowTextLabel(this, fontName, "There are several types of power-ups",
                                                       Color.White,
                                                       Color.Black, 2,
                                                       new Vector2(0.5f, 0.67f), GUILocation.Center);

            ShadowTextLabel scoreMultiplierLabel = new ShadowTextLabel(this, fontName,
                                                        "Increase Score Multiplier", Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.15f, 0.7f));

            ShadowTextLabel invincibleLabel = new ShadowTextLabel(this, fontName,
                                                        "Temporary Invulnerability", Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.55f, 0.7f));

            ShadowTextLabel slowDownLabel = new ShadowTextLabel(this, fontName,
                                                        "Slow Down Enemies", Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.15f, 0.75f));

            ShadowTextLabel extraTimeLabel = new ShadowTextLabel(this, fontName,
                                                        "Extra Time in Time Trial", Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.55f, 0.75f));

            ShadowTextLabel extraLifeLabel = new ShadowTextLabel(this, fontName,
                                                        "Extra Life", Color.White,
                                                        Color.Black, 2,
                                                        new Vector2(0.15f, 0.8f));

            // Each icon sits 0.04 to the left of its caption (x 0.11 against 0.15, and 0.51
            // against 0.55) on the same row, so a caption and its icon stay paired.
            Label scoreMultiplierIcon = new Label(this, "Frontend/Labels/PowerUpScoreMultiplier",
                                                        new Vector2(0.11f, 0.7f));

            Label shieldIcon = new Label(this, "Frontend/Labels/PowerUpShield",
                                                        new Vector2(0.51f, 0.7f));

            Label slowDownIcon = new Label(this, "Frontend/Labels/PowerUpSlowDownTime",
                                                        new Vector2(0.11f, 0.75f));

            Label extraTimeIcon = new Label(this, "Frontend/Labels/PowerUpExtraTime",
                                                        new Vector2(0.51f, 0.75f));

            Label extraLifeIcon = new Label(this, "Frontend/Labels/PowerUpExtraLife",
                                                        new Vector2(0.11f, 0.80f));

            AddControl(powerUpsLabel);
            AddControl(scoreMultiplierLabel);
            AddControl(invincibleLabel);
            AddControl(slowDownLabel);
            AddControl(extraTimeLabel);
            AddControl(extraLifeLabel);
            AddControl(scoreMultiplierIcon);
            AddControl(shieldIcon);
            AddControl(slowDownIcon);
            AddControl(extraTimeIcon);
            AddControl(extraLifeIcon);
        }

        /// <summary>
        /// Runs the base activation first, then adapts the prompts. Keyboard gets Esc/Enter, Mouse
        /// gets "Press here", and every other input type falls to the B/A wording.
        /// </summary>
        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);

            if (inputType == InputType.Keyboard)
            {
                backLabel.Text = "Esc to Go Back";
                nextLabel.Text = "Enter to Next Screen";
            }
            else if (inputType == InputType.Mouse)
            {
                backLabel.Text = "Press here to Go Back";
                nextLabel.Text = "Press here to Next Screen";
            }
            else
            {
                backLabel.Text = "B to Go Back";
                nextLabel.Text = "A to Next Screen";
            }
            // Buttons show only for the mouse and each label takes the opposite state, so exactly
            // one of each label/button pair is visible at the shared position.
            backButton.Visible = inputType == InputType.Mouse;
            nextButton.Visible = backButton.Visible;
            backLabel.Visible = !backButton.Visible;
            nextLabel.Visible = !nextButton.Visible;
        }

		/// <summary>
		/// A pad A release goes forward; both B and Back releases share one handler and go back.
		/// Keyboard keys and mouse buttons each have their own handlers.
		/// </summary>
		protected override void RegisterCallbacks()
		{
            InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);

            InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
            InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);

            backButton.ButtonPressedEvent += new OnButtonPressed(OnBackButtonPressed);
            nextButton.ButtonPressedEvent += new OnButtonPressed(OnNextButtonPressed);
		}

		/// <summary>
		/// Must mirror RegisterCallbacks entry for entry. Removing with a fresh delegate works
		/// because C# delegate removal matches on target and method, not on instance. A handler
		/// left attached would keep raising navigation events.
		/// </summary>
		protected override void UnregisterCallbacks()
		{
            InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);

            InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
            InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);

            backButton.ButtonPressedEvent -= new OnButtonPressed(OnBackButtonPressed);
            nextButton.ButtonPressedEvent -= new OnButtonPressed(OnNextButtonPressed);
		}

		/// <summary>
		/// Escape raises GoBackToMainMenu and Enter raises GoToNextHelpScreen. A release carries
		/// one key, so at most one event fires per call. Releases are dropped unless the screen was
		/// activated for the keyboard.
		/// </summary>
		public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            //We ignore it if the active input type is not keyboard
            if (this.activeInputType != InputType.Keyboard)
                return;

            if (args.key == Keys.Escape)
            {
                if (GoBackToMainMenu != null)
                    GoBackToMainMenu(this);
            }

            if (args.key == Keys.Enter)
            {
                if (GoToNextHelpScreen != null)
                    GoToNextHelpScreen(this);
            }
        }

        /// <summary>
        /// The cast compares numeric values: the handler proceeds only when the active InputType
        /// value equals the PlayerIndex of the pad that sent the release, so other pads cannot
        /// navigate.
        /// </summary>
        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            //We ignore it if the active input type is not this gamepad
            if ((PlayerIndex)activeInputType != args.playerIndex)
                return;

            if (GoBackToMainMenu != null)
            {
                GoBackToMainMenu(this);
            }
        }

        /// <summary>
        /// Same pad filter as OnGamePadGoBackEvent, but raises GoToNextHelpScreen.
        /// </summary>
        public void OnGamePadGoToNextHelpScreen(object sender, GamePadEventArgs args)
        {
            //We ignore it if the active input type is not this gamepad
            if ((PlayerIndex)activeInputType != args.playerIndex)
                return;

            if (GoToNextHelpScreen != null)
            {
                GoToNextHelpScreen(this);
            }
        }

        /// <summary>
        /// No input-type check here; these handlers are tied to the button controls, which Activate
        /// shows only for mouse input.
        /// </summary>
        public void OnBackButtonPressed(object sender, EventArgs args)
        {
            if (GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }

        public void OnNextButtonPressed(object sender, EventArgs args)
        {
            if (GoToNextHelpScreen != null)
                GoToNextHelpScreen(this);
        }
    }
}
