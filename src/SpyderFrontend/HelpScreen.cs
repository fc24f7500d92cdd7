/*
 * Builds one help page of text and image labels covering movement, laying thread and destroying
 * enemies. It offers prompts to return to the main menu or move to the next help screen. The class
 * only raises GoBackToMainMenu or GoToNextHelpScreen; the subscriber decides which screen comes
 * next. Activate sets both prompts for the input type in use: clickable buttons for the mouse,
 * text labels otherwise, with each pair at the same positions. The keyboard and pad handlers are
 * filtered to the active input type.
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
    public class HelpScreen : SpyderScreen
    {
        private GameSetupInfo setupInfo;
        /// <summary>
        /// These prompt labels serve non-mouse input. Activate rewrites their text, so the
        /// constructor text is only a starting value.
        /// </summary>
        ShadowTextLabel backLabel, nextLabel;
        /// <summary>
        /// Declared as Button but built as ShadowTextButton; only Visible and ButtonPressedEvent
        /// are used through these fields.
        /// </summary>
        Button backButton, nextButton;
        
        public event ScreenEventDelegate GoBackToMainMenu;
        /// <summary>
        /// Raised on Enter, the active pad's A, or the next button. The class itself does not know
        /// which screen follows.
        /// </summary>
        public event ScreenEventDelegate GoToNextHelpScreen;

        public HelpScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect,
            GameSetupInfo setupInfo, BackgroundScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, "How to Play", backgroundScene)
        {
            this.setupInfo = setupInfo; 

            // The medium font is used for the instruction lines; the title names the big font
            // directly.
            string fontName = "Fonts/FrontendMediumFont";

            ShadowTextLabel tempLabel;

            tempLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", "How to Play", Color.White, Color.Black, 2, new Vector2(0.5f, 0.1f), GUILocation.Center);
            base.AddControl(tempLabel);

            // The back prompt sits at X 0.25 and the next prompt at X 0.75, both at Y 0.925. The
            // matching buttons are placed at the same two points.
            backLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", "B to Go Back", Color.LightBlue, Color.Black, 2, new Vector2(0.25f, 0.925f), GUILocation.Center);
            base.AddControl(backLabel);

            nextLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", "A to Next Screen", Color.LightBlue, Color.Black, 2, new Vector2(0.75f, 0.925f), GUILocation.Center);
            base.AddControl(nextLabel);

            // the mouse presses the buttons, shown in place of the labels
            float[] sizes = new float[] { 1.0f, 1.25f, 1.1f };
            // Both buttons share these three-element size and colour arrays so they match each
            // other.
            Color[] colors = new Color[] { Color.LightBlue, Color.White, Color.Blue };
            backButton = new ShadowTextButton(this, "Fonts/FrontendMediumFont", "Press here to Go Back", sizes, colors, new Vector2(0.25f, 0.925f), GUILocation.Center);
            base.AddControl(backButton);
            nextButton = new ShadowTextButton(this, "Fonts/FrontendMediumFont", "Press here to Next Screen", sizes, colors, new Vector2(0.75f, 0.925f), GUILocation.Center);
            base.AddControl(nextButton);

            //Current Fish Image
            Label fishImage = new Label(this, "Frontend/Labels/LightFishMoving", new Vector2( .6f, .155f));
            base.AddControl(fishImage);

            //Thread Fish Image
            Label threadImage = new Label(this, "Frontend/Labels/LightFishCreatingThread", new Vector2(.1f, .4f));
            base.AddControl(threadImage);

            //KillEnemy Fish Image
            Label killMonsterImage = new Label(this, "Frontend/Labels/LightFishKillingEnemy", new Vector2(.6f, .64f));
            base.AddControl(killMonsterImage);
            
            //Screen 1 Instruction identifiers
            ShadowTextLabel howtoplayLabel1 = new ShadowTextLabel(this, fontName, "Move your LightFish using:", Color.White, Color.Black, 2, new Vector2(.1f, .17f));
            base.AddControl(howtoplayLabel1);

            ShadowTextLabel howtoplayLabel2 = new ShadowTextLabel(this, fontName, "the thumb stick", Color.White, Color.Black, 2, new Vector2(.1f, .22f));
            // The thumbstick image is centred at (0.295, 0.24), between the thumb stick line at Y
            // 0.22 and the movement keys line at Y 0.27.
            Label thumbstickImage = new Label(this, "Frontend/Labels/xboxControllerLeftThumbstick", new Vector2(.295f, .24f), GUILocation.Center);
            base.AddControl(howtoplayLabel2);
            base.AddControl(thumbstickImage);

            ShadowTextLabel howtoplayLabel4 = new ShadowTextLabel(this, fontName, "the movement keys", Color.White, Color.Black, 2, new Vector2(.1f, .27f));
            base.AddControl(howtoplayLabel4);
            
            //Screen 2 instruction identifiers
            ShadowTextLabel howtoplayLabel5 = new ShadowTextLabel(this, fontName, "Move while pressing the    button", Color.White, Color.Black, 2, new Vector2(.4f, .4f));
            ShadowTextLabel howtoplayLabel6 = new ShadowTextLabel(this, fontName, "or Control to unleash your thread.", Color.White, Color.Black, 2, new Vector2(.4f, .45f));
            Label aButtonImage = new Label(this, "Frontend/Labels/xboxControllerButtonA", new Vector2(.685f, .42f), GUILocation.Center);
            ShadowTextLabel howtoplayLabel7 = new ShadowTextLabel(this, fontName, "Use your thread to cover territory", Color.White, Color.Black, 2, new Vector2(.4f, .5f));
            ShadowTextLabel howtoplayLabel8 = new ShadowTextLabel(this, fontName, "while avoiding enemies.", Color.White, Color.Black, 2, new Vector2(.4f, .55f));
            base.AddControl(aButtonImage);
            base.AddControl(howtoplayLabel5);
            base.AddControl(howtoplayLabel6);
            base.AddControl(howtoplayLabel7);
            base.AddControl(howtoplayLabel8);

            //Screen 3 instruction identifiers
            ShadowTextLabel howtoplayLabel9 = new ShadowTextLabel(this, fontName, "You'll lose a life if an enemy", Color.White, Color.Black, 2, new Vector2(.1f, .65f));
            ShadowTextLabel howtoplayLabel10 = new ShadowTextLabel(this, fontName, "touches you or your thread", Color.White, Color.Black, 2, new Vector2(.1f, .7f));
            base.AddControl(howtoplayLabel9);
            base.AddControl(howtoplayLabel10);

            ShadowTextLabel howtoplayLabel11 = new ShadowTextLabel(this, fontName, "You can destroy of enemies enclosing", Color.White, Color.Black, 2, new Vector2(.1f, .75f));
            ShadowTextLabel howtoplayLabel12 = new ShadowTextLabel(this, fontName, "them inside your thread", Color.White, Color.Black, 2, new Vector2(.1f, .8f));
            base.AddControl(howtoplayLabel11);
            base.AddControl(howtoplayLabel12);
            
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);
            
            // Keyboard gets Escape and Enter, mouse gets the button wording, and every other input
            // type falls to the else branch with B and A.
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
            // Both buttons share one visibility flag and both labels take its inverse. With Mouse
            // the two buttons show and the labels hide; with any other input type it is the
            // reverse.
            backButton.Visible = inputType == InputType.Mouse;
            nextButton.Visible = backButton.Visible;
            backLabel.Visible = !backButton.Visible;
            nextLabel.Visible = !nextButton.Visible;
        }

        protected override void RegisterCallbacks()
        {
            InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);
            // Each handler added here has a matching removal in UnregisterCallbacks. Removing a
            // new delegate works because delegate equality compares target and method.
            InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoToNextHelpScreen);

            InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);

            backButton.ButtonPressedEvent += new OnButtonPressed(OnBackButtonPressed);
            nextButton.ButtonPressedEvent += new OnButtonPressed(OnNextButtonPressed);
        }

        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);
            InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoToNextHelpScreen);

            InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);

            backButton.ButtonPressedEvent -= new OnButtonPressed(OnBackButtonPressed);
            nextButton.ButtonPressedEvent -= new OnButtonPressed(OnNextButtonPressed);
        }

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Key releases are ignored unless the keyboard is active. Escape goes back, Enter
            // advances, and any other key does nothing.
            if (activeInputType != InputType.Keyboard)
                return;

            if (args.key == Keys.Escape)
            {
                if (GoBackToMainMenu != null)
                    GoBackToMainMenu(this);
            }
            else if (args.key == Keys.Enter)
            {
                if (GoToNextHelpScreen != null)
                    GoToNextHelpScreen(this);
            }
        }

        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // Accepts a pad only when its PlayerIndex value equals the active InputType's value.
            // For example, active value 1 accepts only PlayerIndex.Two, so B and Back from any
            // other pad are ignored.
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            if (GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }

        public void OnGamePadGoToNextHelpScreen(object sender, GamePadEventArgs args)
        {
            // Uses the same player check as the back handler, so only the active pad's A advances.
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            if (GoToNextHelpScreen != null)
                GoToNextHelpScreen(this);
        }

        /// <summary>
        /// The button handlers skip the input-type check; the buttons are the mouse path and are
        /// shown only while Mouse is active.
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
