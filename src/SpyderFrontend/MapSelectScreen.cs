/*
 * Runs a map-selection menu that shows one set of nine levels as a 3×3 grid of level buttons and
 * lets keyboard, mouse or gamepad users pick one. On activation it loads the buttons from the
 * level manager for the current level set, sets the hint labels for the input type, and gives
 * focus to a starting button. Each Update then rewrites the map name and score labels from
 * whichever button holds focus. Arrow or thumbstick moves wrap within the grid and keep the old
 * focus when the target is disabled. Picking a level or asking for leaderboards writes the level
 * name and player count into the shared setup info before raising StartGame or GoToLeaderboards;
 * back actions raise GoBackToLevelSelect.
 */
using System;
using System.Linq;
using Shared.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.Input;
using Shared.GUI2D;
using SpyderSetupInfo;
using SpyderSteamAPI;


namespace SpyderFrontend
{
    public class MapSelectScreen : SpyderScreen
    {
        /// <summary>
        /// Levels per set: a button's level index is LevelSet * 9 + button index, so set 1, button
        /// 4 maps to level 13.
        /// </summary>
        public const int NumButtonsPerSet = 9;
        /// <summary>
        /// Grid width used by layout and navigation; with nine buttons per set this gives three
        /// rows of three.
        /// </summary>
        public const int NumButtonsPerRow = 3;
        /// <summary>
        /// Shared setup object: LevelSet, GameType and User are read to fill the buttons and
        /// scores, and FillSetupInfo writes the chosen level and player count back into it.
        /// </summary>
        private GameSetupInfo setupInfo;
        private ShadowTextLabel mapNameLabel;
        private ShadowTextLabel leftRightLabel;
        private ShadowTextLabel leaderboardsLabel;
        private ShadowTextLabel topScoreLabel;
        private ShadowTextLabel backLabel;
        private ShadowTextLabel startLabel;
        private Button backButton;
        private Button startButton;
        /// <summary>
        /// Fixed array of NumButtonsPerSet buttons, reused for every level set;
        /// SetLevelButtonImages only changes their images, visibility and enabled state.
        /// </summary>
        private LevelButton[] levelButtons;

        private FocusManagement focusManagement;

        public MapSelectScreen(ContentManager content,
            GraphicsDevice graphics, 
            SpriteBatch spriteBatch,
            InputManager inputManager,
            Rectangle windowRect,
            GameSetupInfo setupInfo,
            BackgroundScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, "Map Selection", backgroundScene)
        {
            this.setupInfo = setupInfo;

            // Its text is replaced every Update with the focused level's name, or blanked when no
            // level is found.
            mapNameLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont",
                "Map Selection", Color.White, Color.Black, 2,
                new Vector2(0.5f, 0.07f), GUILocation.Center);
            AddControl(mapNameLabel);

            {
                string fontName = "Fonts/FrontendMediumFont";
                leaderboardsLabel = new ShadowTextLabel(this, fontName,
                    "Y for Leaderboards", Color.White, Color.Black, 2,
                    new Vector2(0.8f, 0.125f), GUILocation.Center);
                leftRightLabel = new ShadowTextLabel(this, fontName,
                    "Left and Right to Change the Level", Color.White, Color.Black, 2,
                    new Vector2(0.5f, 0.875f), GUILocation.Center);
                AddControl(leaderboardsLabel);
                AddControl(leftRightLabel);

                backLabel = new ShadowTextLabel(this, fontName,
                    "B to Go Back", Color.White, Color.Black, 2,
                    new Vector2(0.75f, 0.925f), GUILocation.Center);
                startLabel = new ShadowTextLabel(this, fontName,
                    "A to Start", Color.White, Color.Black, 2,
                    new Vector2(0.25f, 0.925f), GUILocation.Center);

                AddControl(backLabel);
                AddControl(startLabel);

                // the mouse presses the back button, shown in place of its label
                backButton = new ShadowTextButton(this, fontName, "Press Here to Go Back", new float[] { 1.0f, 1.25f, 1.1f },
                    new Color[] { Color.White, Color.LightBlue, Color.Blue }, new Vector2(0.75f, 0.925f), GUILocation.Center);
                AddControl(backButton);

                // Placeholder text only; Update overwrites it each frame from the focused level's
                // records.
                topScoreLabel = new ShadowTextLabel(this, fontName,
                    "Best Rating: D  High Score: 0", Color.White, Color.Black, 2,
                    new Vector2(0.075f, 0.1f));
                AddControl(topScoreLabel);
            }

            float[] rawProportions = { 1f, 2f, 1.5f, };
            levelButtons = new LevelButton[MapSelectScreen.NumButtonsPerSet];
            for (int i = 0; i < levelButtons.Length; ++i)
            {
                // Every button starts with the same image in all three slots; SetLevelButtonImages
                // replaces each slot with the level's frontend image.
                string[] levelImages = new string[3] 
                { "Frontend/LevelImages/WP7_LevelImage", 
                    "Frontend/LevelImages/WP7_LevelImage", 
                    "Frontend/LevelImages/WP7_LevelImage" };
                // Column i % 3 and row i / 3 are shifted to -1..1 and scaled by 0.2 around the
                // centre: button 0 sits at (0.3, 0.3), button 4 at (0.5, 0.5), button 8 at (0.7,
                // 0.7).
                Vector2 location = new Vector2(0.5f + (i % NumButtonsPerRow - 1) * 0.2f, 0.5f + (i / NumButtonsPerRow - 1) * 0.2f);
                levelButtons[i] = new LevelButton(this,
                    levelImages, location, GUILocation.Center,
                    rawProportions, "Fonts/RatingFont");
                AddControl(levelButtons[i]);
            }
            focusManagement = new FocusManagement(inputManager);
        }

        public override void Activate(Shared.Input.InputType inputType)
        {
            // Runs before base.Activate so button visibility and enabled state are current before
            // the rest of activation, including the focus choice below, reads them.
            SetLevelButtonImages();
            base.Activate(inputType);

            // Limits focus navigation to the input type the screen was opened with.
            focusManagement.RestrictInputType(true, inputType);
            if (inputType == Shared.Input.InputType.Keyboard)
            {
                leaderboardsLabel.Text = "Space for Leaderboards";
                leftRightLabel.Text = "Use the Arrow Keys to Change the Map";
                backLabel.Text = "Esc to Go Back";
                startLabel.Text = "Enter to Start";
            }
            else if (inputType == Shared.Input.InputType.Mouse)
            {
				leaderboardsLabel.Text = "Press Here for Leaderboards";
				leftRightLabel.Text = "";
				backLabel.Text = "Press Here to Go Back";
				startLabel.Text = "Select a Level to Start";
            }
            else
            {
                leaderboardsLabel.Text = "Y for Leaderboards";
                leftRightLabel.Text = "Left ThumbStick to Change the Level";
                backLabel.Text = "B to Go Back";
                startLabel.Text = "A to Start";
            }
            // Only mouse users get a clickable back button; everyone else sees the plain back
            // label in its place.
            backButton.Visible = inputType == Shared.Input.InputType.Mouse;
            backLabel.Visible = !backButton.Visible;

            // The leaderboard hint is shown only when the Steam API reports that Steam is running.
            leaderboardsLabel.Visible = SteamAPI.IsSteamRunning() == 1;

            // Scans from the last button down and focuses the first enabled one that is either
            // button 0 or follows a button with a best score above zero in this set. Example: if
            // buttons 0–3 are enabled and only buttons 0 and 1 have scores, button 3 fails, button
            // 2 is focused. If none qualifies, nothing gets focus.
            for (int i = levelButtons.Length - 1; i >= 0; i--)
            {
				if (levelButtons[i].Enabled && (i == 0 || GetBestScoreLevel(i-1) > 0))
                {
					levelButtons[i].GainFocus();
                    break;
                }
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();

            // Clears focus on every button so the next Activate starts from a clean state and
            // picks its own focus.
            for (int i = 0; i < levelButtons.Length; ++i)
            {
                levelButtons[i].LoseFocus();
            }
        }

        protected override void RegisterCallbacks()
        {
            focusManagement.UseUpAndDownControls(true, OnSelectUpControl, OnSelectDownControl);
            focusManagement.UseLeftAndRightControls(true, OnSelectLeftControl, OnSelectRightControl);
            focusManagement.RegisterCallbacks(true);
            InputManager.KeyReleasedEvent += OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.YGamePadButtonReleasedEvent += OnGamePadGoToLeaderboards;
            backButton.ButtonPressedEvent += OnGoBackButtonPressed;

            // Only visible buttons get the press handler, so this must run after
            // SetLevelButtonImages has set visibility; UnregisterCallbacks uses the same Visible
            // test, so each pair removes what it added as long as visibility does not change
            // between them.
            for (int i = 0; i < levelButtons.Length; ++i)
            {
                if (levelButtons[i].Visible)
                {
                    levelButtons[i].ButtonPressedEvent += OnLevelSelected;
                }
            }
        }

        protected override void UnregisterCallbacks()
        {
            focusManagement.UseUpAndDownControls(false, OnSelectUpControl, OnSelectDownControl);
            focusManagement.UseLeftAndRightControls(false, OnSelectLeftControl, OnSelectRightControl);
            focusManagement.RegisterCallbacks(false);
            InputManager.KeyReleasedEvent -= OnKeyReleased;
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.YGamePadButtonReleasedEvent -= OnGamePadGoToLeaderboards;
            backButton.ButtonPressedEvent -= OnGoBackButtonPressed;

            for (int i = 0; i < levelButtons.Length; ++i)
            {
                if (levelButtons[i].Visible)
                {
                    levelButtons[i].ButtonPressedEvent -= OnLevelSelected;
                }
            }
        }

        public override void Update(float elapsedInSecs)
        {
            // Reads focus every frame, so the labels follow whatever moved focus: keyboard,
            // gamepad or mouse hover.
            int index = FindFocusedButton();
            if (index < 0)
            {
                topScoreLabel.Text = "";
                mapNameLabel.Text = "";
            }
            else
            {
                // GetLevelIndex returns -1 for a disabled button; the null check on desc below
                // handles a lookup that yields no level.
                int levelIndex = GetLevelIndex(levelButtons[index]);
                LevelDesc desc = LevelManager.Instance.GetGameLevel(levelIndex);
                // Records are only looked up when a level was found; with no records the score
                // label is blanked rather than showing defaults.
                LevelUserRecords records =
                    desc != null ? setupInfo.User.GetLevelInfo(desc.Name) : null;
                if (records == null)
                {
                    topScoreLabel.Text = "";
                }
                else
                {
                    GameRating rating;
                    int topScore;
                    GetRatingAndTopScore(records, out rating, out topScore);
                    topScoreLabel.Text = "Best Rating: " + rating + "  High Score: " + topScore;
                }

                if (desc != null)
                {
                    mapNameLabel.Text = desc.Name;
                }
                else
                {
                    mapNameLabel.Text = "";
                }
            }

            base.Update(elapsedInSecs);
        }

        protected override void RenderBackground(float elapsedInSecs)
        {
            base.RenderBackground(elapsedInSecs);

            Texture2D plainTexture = PlainColorTexture.PlainTexture;
            // A translucent dark blue panel covering 17.5% to 82.5% of the window on both axes,
            // drawn behind the grid of buttons whose centres lie between 30% and 70%.
            Rectangle outlineRect = new Rectangle(
                (int)(0.175f * WindowRect.Width), (int)(0.175f * WindowRect.Height),
                (int)(0.65f * WindowRect.Width), (int)(0.65f * WindowRect.Height));
            SpriteBatch.Draw(plainTexture, outlineRect, new Color(0.1f, 0.16f, 0.37f, 0.75f));
        }

        public event ScreenEventDelegate GoBackToLevelSelect;
        public event ScreenEventDelegate GoToLeaderboards;
        public event ScreenEventDelegate StartGame;

        private void FillSetupInfo(int levelIndex)
        {
            // Indexes the level manager directly, so levelIndex must be a valid level; callers
            // pass the result of GetLevelIndex for the chosen button.
            setupInfo.LevelName = LevelManager.Instance.GetGameLevel(levelIndex).Name;

            // Co-op sets two players and every other game type sets one; both branches copy the
            // user's input type into the player setup.
            if (setupInfo.GameType != GameType.Coop)
            {
                setupInfo.PlayerSetupInfo.InputType = setupInfo.User.InputType;
                setupInfo.NumPlayers = 1;
            }
            else
            {
                setupInfo.NumPlayers = 2;
                setupInfo.PlayerSetupInfo.InputType = setupInfo.User.InputType;
            }
        }

        public void SetLevelButtonImages()
        {
            int levelSet = this.setupInfo.LevelSet;
            // First level of the current set: set 2 starts at level 18 and fills buttons with
            // levels 18 to 26 as far as the level list reaches.
            int startLevel = levelSet * MapSelectScreen.NumButtonsPerSet;
            int i = 0;
            LevelManager levelManager = LevelManager.Instance;
            // Fills buttons while levels remain; with 20 levels and set 2, only buttons 0 and 1
            // get levels 18 and 19.
            while (i < levelButtons.Length && (startLevel + i < levelManager.GameLevels.Count))
            {
                LevelDesc desc = levelManager.GetGameLevel(startLevel + i);
                levelButtons[i].Images[0] = desc.FrontendImage;
                levelButtons[i].Images[1] = desc.FrontendImage;
                levelButtons[i].Images[2] = desc.FrontendImage;
                levelButtons[i].Visible = true;
                // Only levels the user has unlocked for the current game type can be focused or
                // selected.
                levelButtons[i].Enabled = 
                    this.setupInfo.User.IsLevelUnlocked(desc.Name, this.setupInfo.GameType);
                
                int bestScore;
                GameRating rating;
                GetBestScoreLevel(i, out bestScore, out rating);
                // The rating badge is shown only once the level has a best score above zero in the
                // current game type.
                levelButtons[i].ShowRating = bestScore > 0;
                levelButtons[i].Rating = rating;
                ++i;
            }
            // Buttons past the end of the level list are hidden and disabled so navigation and
            // selection skip them.
            while (i < levelButtons.Length)
            {
                levelButtons[i].Visible = false;
                levelButtons[i].Enabled = false;
                ++i;
            }
        }

        /// <summary>
        /// Maps a button back to its level index by position in the array, offset by the current
        /// set; disabled buttons give -1.
        /// </summary>
        private int GetLevelIndex(LevelButton button)
        {
            if (!button.Enabled)
                return -1;

            int buttonIndex = -1;
            for (int i = 0; i < levelButtons.Length; ++i)
            {
                if (levelButtons[i] == button)
                {
                    buttonIndex = i;
                    break;
                }
            }

            if (buttonIndex < 0 && buttonIndex >= levelButtons.Length)
                return -1;

            return MapSelectScreen.NumButtonsPerSet * setupInfo.LevelSet + buttonIndex;
        }

        /// <summary>
        /// Returns the first focused button's index, or -1 when none has focus; every navigation
        /// handler and Update depend on this.
        /// </summary>
        private int FindFocusedButton()
        {
            for (int i = 0; i < levelButtons.Length; ++i)
            {
                if (levelButtons[i].Focus)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Picks the rating and best score that match the current game type: Adventure uses the
        /// normal records, TimeTrial and Coop their own; any other type yields rating D and score
        /// 0.
        /// </summary>
        private void GetRatingAndTopScore(LevelUserRecords records,
            out GameRating rating, out int topScore)
        {
            switch (this.setupInfo.GameType)
            {
                case GameType.Adventure:
                    {
                        rating = records.RatingNormal;
                        topScore = records.BestScoreNormal;
                        break;
                    }
                case GameType.TimeTrial:
                    {
                        rating = records.RatingTimeTrial;
                        topScore = records.BestScoreTimeTrial;
                        break;
                    }
                case GameType.Coop:
                    {
                        rating = records.RatingCoop;
                        topScore = records.BestScoreCoop;
                        break;
                    }
                default:
                    {
                        rating = GameRating.D;
                        topScore = 0;
                        break;
                    }
            }
        }

        /// <summary>
        /// Leaderboards open only for a focused button that reports Active; the focused level is
        /// first written into the setup info so the leaderboard screen can read it.
        /// </summary>
        private void DoGoToLeaderboards()
        {
            int buttonIndex = FindFocusedButton();
            if ((buttonIndex >= 0) && (buttonIndex < levelButtons.Length))
            {
                if (levelButtons[buttonIndex].Active)
                {
                    LevelButton levelButton = levelButtons[buttonIndex];
                    int levelIndex = GetLevelIndex(levelButton);
                    FillSetupInfo(levelIndex);
                    if (this.GoToLeaderboards != null)
                        this.GoToLeaderboards(this);
                }
            }
        }

        /// <summary>
        /// Returns the best score for a button in the current set under the current game type, or 0
        /// for other game types; Activate uses it to find where focus should start.
        /// </summary>
        private int GetBestScoreLevel(int buttonIndex)
        {
            int maxScore = 0;
            int levelIndex = MapSelectScreen.NumButtonsPerSet * this.setupInfo.LevelSet + buttonIndex;
            if (levelIndex >= 0)
            {
                LevelManager levelManager = LevelManager.Instance;
                LevelUserRecords records = this.setupInfo.User.GetLevelInfo(levelManager.GameLevels[levelIndex].Name);
                switch (this.setupInfo.GameType)
                {
                    case GameType.Adventure:
                        maxScore = records.BestScoreNormal;
                        break;
                    case GameType.TimeTrial:
                        maxScore = records.BestScoreTimeTrial;
                        break;
                    case GameType.Coop:
                        maxScore = records.BestScoreCoop;
                        break;
                }
            }
            return maxScore;
        }

        /// <summary>
        /// Same lookup as above but also returns the rating, defaulting to score 0 and rating D
        /// when the game type matches none of the cases.
        /// </summary>
        private void GetBestScoreLevel(int buttonIndex, out int bestScore, out GameRating rating)
        {
            bestScore = 0;
            rating = GameRating.D;
            int levelIndex = MapSelectScreen.NumButtonsPerSet * this.setupInfo.LevelSet + buttonIndex;
            if (levelIndex >= 0)
            {
                LevelManager levelManager = LevelManager.Instance;
                LevelUserRecords records = this.setupInfo.User.GetLevelInfo(levelManager.GameLevels[levelIndex].Name);
                switch (this.setupInfo.GameType)
                {
                    case GameType.Adventure:
                        bestScore = records.BestScoreNormal;
                        rating = records.RatingNormal;
                        break;
                    case GameType.TimeTrial:
                        bestScore = records.BestScoreTimeTrial;
                        rating = records.RatingTimeTrial;
                        break;
                    case GameType.Coop:
                        bestScore = records.BestScoreCoop;
                        rating = records.RatingCoop;
                        break;
                }
            }
        }

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Keyboard shortcuts apply only while the screen's active input type is the keyboard:
            // Escape goes back and Space opens leaderboards.
            if (this.activeInputType != Shared.Input.InputType.Keyboard)
                return;

            if (args.key == Keys.Escape)
            {
                if (this.GoBackToLevelSelect != null)
                {
                    this.GoBackToLevelSelect(this);
                }
            }
            else if (args.key == Keys.Space)
            {
                DoGoToLeaderboards();
            }
        }

        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            if (this.GoBackToLevelSelect != null)
            {
                this.GoBackToLevelSelect(this);
            }
        }

        public void OnGamePadGoToLeaderboards(object sender, GamePadEventArgs args)
        {
            DoGoToLeaderboards();
        }

        /// <summary>
        /// Starts the game for whichever level button was pressed; non-button senders are ignored.
        /// </summary>
        public void OnLevelSelected(object sender, EventArgs args)
        {
            LevelButton button = sender as LevelButton;
            if (button == null)
                return;
            int levelIndex = GetLevelIndex(button);
            FillSetupInfo(levelIndex);
            if (this.StartGame != null)
                this.StartGame(this);
        }

        public void OnGoBackButtonPressed(object sender, EventArgs args)
        {
            if (this.GoBackToLevelSelect != null)
            {
                this.GoBackToLevelSelect(this);
            }
        }

        /// <summary>
        /// Moves focus up one row, wrapping from the top row to the bottom row in the same column:
        /// button 1 gives 1 - 3 = -2, plus 9 is 7. If the target is disabled, the old button gets
        /// focus back.
        /// </summary>
        public void OnSelectUpControl()
        {
            int newFocusItem = -1;
            int oldFocusItem = FindFocusedButton();
            if (oldFocusItem >= 0)
            {
                levelButtons[oldFocusItem].LoseFocus();
            }
            // With no focused button, oldFocusItem is -1, giving -4 + 9 = 5, so button 5 gets
            // focus if it is enabled.
            newFocusItem = oldFocusItem - MapSelectScreen.NumButtonsPerRow;

            if (newFocusItem < 0)
            {
                newFocusItem += MapSelectScreen.NumButtonsPerSet;
            }
            if (newFocusItem >= 0 && !levelButtons[newFocusItem].Enabled)
            {
                newFocusItem = oldFocusItem;
            }

            if ((newFocusItem >= 0) && (newFocusItem < levelButtons.Length)
                && levelButtons[newFocusItem].Enabled)
            {
                levelButtons[newFocusItem].GainFocus();
            }
        }

        /// <summary>
        /// Moves focus down one row, wrapping from the bottom row to the top: button 7 gives (7 +
        /// 3) % 9 = 1. With no focus, (-1 + 3) % 9 = 2 is tried.
        /// </summary>
        public void OnSelectDownControl()
        {
            int newFocusItem = -1;
            int oldFocusItem = FindFocusedButton();
            if (oldFocusItem >= 0)
            {
                levelButtons[oldFocusItem].LoseFocus();
            }
            newFocusItem = (oldFocusItem + MapSelectScreen.NumButtonsPerRow)
                % MapSelectScreen.NumButtonsPerSet;

            // Falls back to the old button when the target is disabled; if there was no old
            // button, -1 leaves nothing focused.
            if (newFocusItem >= 0 && !levelButtons[newFocusItem].Enabled)
            {
                newFocusItem = oldFocusItem;
            }

            if ((newFocusItem >= 0) && (newFocusItem < levelButtons.Length)
                && levelButtons[newFocusItem].Enabled)
            {
                levelButtons[newFocusItem].GainFocus();
            }
        }

        /// <summary>
        /// Moves focus one column left within the same row, wrapping to the row's end: button 3 has
        /// remainder 0 and row start 3, remainder becomes -1, then 2, so focus goes to 5.
        /// </summary>
        public void OnSelectLeftControl()
        {
            int newFocusItem = -1;
            int oldFocusItem = FindFocusedButton();
            if (oldFocusItem >= 0)
            {
                levelButtons[oldFocusItem].LoseFocus();
            }
            // In C#, % keeps the sign, so with no focus (-1) the remainder is -1 and the row start
            // is 0; the steps below then give button 1.
            int remainder = oldFocusItem % MapSelectScreen.NumButtonsPerRow;
            int initialIndex = oldFocusItem - remainder;
            remainder--;
            if (remainder < 0)
            {
                remainder += MapSelectScreen.NumButtonsPerRow;
            }
            newFocusItem = initialIndex + remainder;

            if (newFocusItem >= 0 && !levelButtons[newFocusItem].Enabled)
            {
                newFocusItem = oldFocusItem;
            }

            if ((newFocusItem >= 0) && (newFocusItem < levelButtons.Length)
                && levelButtons[newFocusItem].Enabled)
            {
                levelButtons[newFocusItem].GainFocus();
            }
        }

        /// <summary>
        /// Moves focus one column right within the same row, wrapping to the row's start: button 5
        /// has remainder 2 and row start 3, (2 + 1) % 3 = 0, so focus goes to 3.
        /// </summary>
        public void OnSelectRightControl()
        {
            int newFocusItem = -1;
            int oldFocusItem = FindFocusedButton();
            if (oldFocusItem >= 0)
            {
                levelButtons[oldFocusItem].LoseFocus();
            }
            int remainder = oldFocusItem % MapSelectScreen.NumButtonsPerRow;
            int initialIndex = oldFocusItem - remainder;
            remainder = (remainder + 1) % MapSelectScreen.NumButtonsPerRow;
            newFocusItem = initialIndex + remainder;

            // As in the other handlers, a disabled target hands focus back to the button that just
            // lost it.
            if (newFocusItem >= 0 && !levelButtons[newFocusItem].Enabled)
            {
                newFocusItem = oldFocusItem;
            }

            if ((newFocusItem >= 0) && (newFocusItem < levelButtons.Length)
                && levelButtons[newFocusItem].Enabled)
            {
                levelButtons[newFocusItem].GainFocus();
            }
        }
    }
}
