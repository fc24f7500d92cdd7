/*
 * Runs the chapter-selection menu that sits between the main menu and a game, showing a chapter
 * selector and input prompts, and raising GoBackToMainMenu or StartGame for its owner to act on.
 * The constructor builds every label and button once; Activate refreshes the prompt texts, the
 * game-mode title and the selector's user and mode each time the screen is shown. Input arrives
 * through InputManager, selector and button handlers paired in RegisterCallbacks and
 * UnregisterCallbacks. When a locked chapter is picked, ShowLevelLockedFeedback records its index
 * and Update hides the warnings once the selection moves elsewhere.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using Shared.Input;
using Shared.GameStateMachine;
using Shared.GUI2D;

using SpyderSetupInfo;


namespace SpyderFrontend
{
    /// <summary>
    /// Signature for the screen's outgoing events; the screen passes itself as sender so one
    /// handler can serve several screens.
    /// </summary>
    public delegate void ScreenEventDelegate(SpyderScreen sender);
    
    public class LevelSelectScreen : SpyderScreen
    {
        /// <summary>
        /// Shared with the caller: this screen writes the chosen level and player settings into it
        /// before raising StartGame.
        /// </summary>
        private GameSetupInfo setupInfo;
        private ShadowTextLabel gameModeLabel;

        private ShadowTextLabel backLabel;
        private ShadowTextLabel startLabel;

        private Button backButton;
        private Button startButton;
        private ShadowTextLabel levelLockedLabel;

        private LevelSelectorControl levelSelector;
        private ShadowTextLabel featureNotAvailableLabel;

        /// <summary>
        /// Selector index at which the locked warning was raised. -1 means no warning has been
        /// raised yet, since selector indices are not negative.
        /// </summary>
        private int lockedLevelIndex = -1;

        public event ScreenEventDelegate GoBackToMainMenu;
        public event ScreenEventDelegate StartGame;
        
        public LevelSelectScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, 
            InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, BackgroundScene backgroundScene) 
            : base(content, graphics, spriteBatch, inputManager, windowRect, "Level Selection", backgroundScene)
        {   
            this.setupInfo = setupInfo;
            string titleFont = "Fonts/FrontendMediumFont";

            // Positions are given as fractions of the screen, so 0.75 and 0.9 place the back
            // prompt three quarters across and near the bottom.
            backLabel = new ShadowTextLabel(this, titleFont, "B to Go Back", Color.White,
                Color.Black, 2, new Vector2(0.75f, 0.9f),
                GUILocation.Center);            
            startLabel = new ShadowTextLabel(this, titleFont, "A to Select Chapter", Color.White,
                Color.Black, 2, new Vector2(0.25f,0.9f), GUILocation.Center);

            this.AddControl(backLabel);
            this.AddControl(startLabel);

            // the mouse presses the back button, shown in place of its label
            backButton = new ShadowTextButton(this, titleFont, "Press Here to Go Back", new float[] { 1.0f, 1.25f, 1.1f },
                new Color[] { Color.White, Color.LightBlue, Color.Blue }, new Vector2(0.75f, 0.9f), GUILocation.Center);
            this.AddControl(backButton);

            gameModeLabel = new ShadowTextLabel(this, titleFont, "Adventure Game", Color.White,
                Color.Black, 2, new Vector2(0.075f,0.05f));

            this.AddControl(gameModeLabel);

            levelSelector = new LevelSelectorControl(this, "Fonts/FrontendBigFont",
                new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.7f));
            this.AddControl(levelSelector);

            // The two warning labels start disabled and are only enabled by
            // ShowLevelLockedFeedback, through Update.
            levelLockedLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", "Chapter Locked!", Color.LightCoral,
                Color.Black, 2, new Vector2(0.5f, 0.8f), GUILocation.Center);
            this.levelLockedLabel.Enabled = false;

            this.AddControl(levelLockedLabel);

            featureNotAvailableLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", "Only the first chapter is available in the demo", Color.LightCoral,
                Color.Black, 2, new Vector2(0.5f, 0.5f), GUILocation.Center);
            this.featureNotAvailableLabel.Enabled = false;
            
            this.AddControl(featureNotAvailableLabel);
        }

        public override void Activate(InputType inputType)
        {
            // Copied from setupInfo on every activation, so changes made to setupInfo since the
            // last visit reach the selector.
            this.levelSelector.User = this.setupInfo.User;
            this.levelSelector.GameMode = this.setupInfo.GameType;
            
            base.Activate(inputType);
                        
            if (inputType == InputType.Keyboard)
            {
                backLabel.Text = "Esc to Go Back";
                startLabel.Text = "Enter to Select Chapter";
            }
            else if (inputType == InputType.Mouse)
            {
                backLabel.Text = "Press Here to Go Back";
                startLabel.Text = "Press Here to Select Chapter";
            }
            else
            {
                backLabel.Text = "B to Go Back";
                startLabel.Text = "A to Select Chapter";
            }
            // Exactly one of the back button and the back label is visible: the button for mouse
            // input, the label for keyboard and gamepad.
            this.backButton.Visible = inputType == InputType.Mouse;
            this.backLabel.Visible = !this.backButton.Visible;

            // Any GameType not listed keeps the title it had before.
            switch (this.setupInfo.GameType)
            {
                case GameType.Adventure:
                    this.gameModeLabel.Text = "Adventure Game";
                    break;
                case GameType.TimeTrial:
                    this.gameModeLabel.Text = "Time Trial";
                    break;
                case GameType.Coop:
                    this.gameModeLabel.Text = "Coop Game";
                    break;
            }

            // Called directly so the selection-change handling also runs for the selection present
            // when the screen opens.
            this.OnLevelSelectedChanged(this, null);
        }

        protected override void RegisterCallbacks()
        {   
            // Each handler added here is removed in UnregisterCallbacks. A C# event keeps one copy
            // per +=, so without the removal every reactivation would fire the handlers once more.
            this.InputManager.KeyReleasedEvent += OnKeyReleased;
            this.InputManager.BGamePadButtonReleasedEvent +=     OnGamePadGoBackEvent;
            this.InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;

            this.InputManager.AGamePadButtonReleasedEvent += OnGamePadStartGame;
            this.InputManager.StartGamePadButtonReleasedEvent += OnGamePadStartGame;

            this.levelSelector.SelectedLevelChangedEvent += OnLevelSelectedChanged;
            this.backButton.ButtonPressedEvent += OnBackButtonPressed;
        }

        protected override void UnregisterCallbacks()
        {
            this.InputManager.KeyReleasedEvent -= OnKeyReleased;
            
            this.InputManager.BGamePadButtonReleasedEvent -=     OnGamePadGoBackEvent;
            this.InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;

            this.InputManager.AGamePadButtonReleasedEvent -= OnGamePadStartGame;
            this.InputManager.StartGamePadButtonReleasedEvent -= OnGamePadStartGame;

            this.levelSelector.SelectedLevelChangedEvent -= OnLevelSelectedChanged;
            this.backButton.ButtonPressedEvent -= OnBackButtonPressed;
        }

        public override void Update(float elapsedInSecs)
        {
            // The locked warning stays up only while the selector still points at the chapter that
            // raised it. For example, Enter on index 2 sets lockedLevelIndex to 2; moving to index
            // 1 clears both labels on the next Update.
            if (this.levelLockedLabel.Enabled)
            {
                if (this.levelSelector.SelectionIndex != this.lockedLevelIndex)
                {
                    this.levelLockedLabel.Enabled = false;
                }
            }
            // The second warning has no state of its own and follows the locked label.
            this.featureNotAvailableLabel.Enabled = this.levelLockedLabel.Enabled;
            base.Update(elapsedInSecs);
        }
                
        private void FillSetupInfoAndStartGame()
        {
            // Resolves the selected index to its level name through LevelManager, then sets the
            // player count: 1 for Adventure or TimeTrial, 2 for Coop. In both cases the player
            // input type is copied from the user.
            this.setupInfo.LevelName = LevelManager.Instance.GetGameLevel(this.levelSelector.SelectionIndex).Name;

            if (this.setupInfo.GameType != GameType.Coop)
            {
                this.setupInfo.PlayerSetupInfo.InputType = this.setupInfo.User.InputType;
                
                this.setupInfo.NumPlayers = 1;
            }
            else
            {
                this.setupInfo.NumPlayers = 2;

                this.setupInfo.PlayerSetupInfo.InputType = this.setupInfo.User.InputType;
            }

            // Null check: raising an event with no subscribers would throw.
            if (this.StartGame != null)
            {
                this.StartGame(this);
            }
        }

        private void ShowLevelLockedFeedback()
        {
            this.levelLockedLabel.Enabled = true;
            // Remembered so Update can clear the warning once the selection changes.
            this.lockedLevelIndex = this.levelSelector.SelectionIndex;
        }

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Key releases are ignored unless the keyboard is the active input, so another
            // device's session is not driven by stray keys.
            if (activeInputType != InputType.Keyboard)
            {
                return;
            }

            if (args.key == Keys.Escape)
            {
                if (this.GoBackToMainMenu != null)
                {
                    this.GoBackToMainMenu(this);
                }
            }
            else if (args.key == Keys.Enter)
            {
                String selectedLevelName = LevelManager.Instance.GetGameLevel(
                    levelSelector.SelectionIndex).Name;

                // Only index 0 counts as unlocked; any other index shows the locked warning
                // instead of starting.
                bool levelLocked = (this.levelSelector.SelectionIndex != 0 ? true : false);

                if (!levelLocked)
                {
                    // The selector index goes into LevelSet before StartGame so subscribers read
                    // the chosen chapter.
                    setupInfo.LevelSet = this.levelSelector.SelectionIndex;
                    if (this.StartGame != null)
                    {
                        this.StartGame(this);
                    }
                }
                else
                {
                    this.ShowLevelLockedFeedback();
                }
            }
        }

        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // Gamepad events are acted on only when the numeric value of activeInputType equals
            // the pad's player index.
            if ((int)activeInputType != (int)args.playerIndex)
            {
                return;
            }

            if (this.GoBackToMainMenu != null)
            {
                this.GoBackToMainMenu(this);
            }
        }

        public void OnGamePadStartGame(object sender, GamePadEventArgs args)
        {
            if ((int)activeInputType != (int)args.playerIndex)
            {
                return;
            }

            // Unlike the Enter path, no lock check is made here; any selected index is written to
            // LevelSet and the game starts.
            setupInfo.LevelSet = this.levelSelector.SelectionIndex;
            if (this.StartGame != null)
            {
                this.StartGame(this);
            }
        }

        /// <summary>
        /// Runs on selector changes and once from Activate; its body is empty, so neither has any
        /// effect here.
        /// </summary>
        public void OnLevelSelectedChanged(object sender, EventArgs args)
        {

        }

        /// <summary>
        /// Mouse path back to the main menu, wired to backButton in RegisterCallbacks.
        /// </summary>
        public void OnBackButtonPressed(object sender, EventArgs args)
        {
            if (this.GoBackToMainMenu != null)
            {
                this.GoBackToMainMenu(this);
            }
        }

        /// <summary>
        /// Stores the selected index in LevelSet and raises StartGame, the same steps as the
        /// gamepad start handler.
        /// </summary>
        public void OnStartButtonPressed(object sender, EventArgs args)
        {
            setupInfo.LevelSet = this.levelSelector.SelectionIndex;
            if (this.StartGame != null)
            {
                this.StartGame(this);
            }
        }
    }
}
