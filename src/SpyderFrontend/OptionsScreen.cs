/*
 * Builds an options screen of labelled combo boxes for FX and music volume, tips, difficulty,
 * graphics detail, resolution and full-screen mode, plus a back button. Activate loads each box
 * from the user's profile and the global Graphics.GraphicsSettings. After that, any selection
 * change writes every box back at once through OnUpdateOptionsInUserProfile. Escape, the B and
 * Back gamepad buttons, and the back button all save and then raise one of two exit events, chosen
 * by whether resolution or full-screen mode changed during the visit. Up/down input from
 * FocusManagement moves focus cyclically between controls marked for gamepad iteration, and
 * RegisterCallbacks and UnregisterCallbacks must stay exact mirrors.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Shared.GUI2D;
using Shared.Input;
using SpyderSetupInfo;

namespace SpyderFrontend
{
    public class OptionsScreen : SpyderScreen
    {
        /// <summary>
        /// Shared setup state: user options are read and written through setupInfo.User, which the
        /// save and update paths allow to be null.
        /// </summary>
        private GameSetupInfo setupInfo;
        /// <summary>
        /// Supplies the up/down focus callbacks wired in RegisterCallbacks; input is restricted to
        /// the activating input type in Activate.
        /// </summary>
        private FocusManagement focusManagement;

        /// <summary>
        /// Volume boxes map selected index i to volume i*10, so index 7 means 70.
        /// </summary>
        private ComboBox musicVolume;
        private ComboBox fxVolume;

        /// <summary>
        /// The tips and difficulty boxes hold their enum values directly as indexes, cast in both
        /// directions.
        /// </summary>
        private ComboBox tipsOptions;
        private ComboBox difficultyLevel;

        private Button backButton;

        /// <summary>
        /// Graphics boxes are read from and written to the global Graphics.GraphicsSettings, not
        /// the user profile.
        /// </summary>
        private ComboBox graphicsSettings;
        private ComboBox screenResolution;
        private ComboBox useFullscreen;

        /// <summary>
        /// Cleared on each Activate and only ever set by the update handler, so it records whether
        /// any visit changed resolution or full-screen mode; it picks which exit event fires.
        /// </summary>
        private bool graphicsChangedMessageNeeded;

        public OptionsScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, BackgroundScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, "Options", backgroundScene)
        {
            this.setupInfo = setupInfo;
            ShadowTextLabel optionsTitle = new ShadowTextLabel(this, "Fonts/FrontendBigFont", "Options", Color.White, Color.Black, 2, new Vector2(0.5f, 0.075f), GUILocation.Center);
            base.AddControl(optionsTitle);

            string firstFont = "Fonts/FrontendBigFont";
            ShadowTextLabel fxVolumeLabel = new ShadowTextLabel(this, firstFont, "FX Volume", Color.White, Color.Black, 2, new Vector2(0.1f, 0.15f));
            base.AddControl (fxVolumeLabel);
            // Eleven entries so that index = volume / 10 and volume = index * 10 round-trip for
            // multiples of ten.
            List<string> volumeOptions = new List<string> { "0", "10", "20", "30", "40", "50",
                                                "60", "70", "80", "90", "100" };
            this.fxVolume = new ComboBox(this, new Vector2(0.45f, 0.15f), new Vector2(0.3f, 0.06f), firstFont, new Color(1, 1, 1, 0.7f), Color.DarkBlue, volumeOptions);
            this.fxVolume.SelectedElemChangedSound = "BeepSound";
            base.AddControl(fxVolume);

            ShadowTextLabel musicVolumeLabel = new ShadowTextLabel(this, firstFont, "Music Volume", Color.White, Color.Black, 2, new Vector2(0.1f, 0.25f));
            base.AddControl(musicVolumeLabel);
            this.musicVolume = new ComboBox(this, new Vector2(0.45f, 0.25f), new Vector2(0.3f, 0.06f), firstFont, new Color(1, 1, 1, 0.7f), Color.DarkBlue, volumeOptions);
            this.musicVolume.SelectedElemChangedSound = "BeepSound";
            base.AddControl(musicVolume);

            ShadowTextLabel tipsLabel = new ShadowTextLabel(this, firstFont, "Show Tips", Color.White, Color.Black, 2, new Vector2(0.1f, 0.35f));
            base.AddControl(tipsLabel);
            // The index is cast to TipsShowingOptions, so the list order pairs each entry with the
            // enum value of the same number.
            List<string> tipsStates = new List<string> { "Never", "While Relevant", "Always" };
            this.tipsOptions = new ComboBox(this, new Vector2(0.45f, 0.35f), new Vector2(0.3f, 0.06f), firstFont, new Color(1, 1, 1, 0.7f), Color.DarkBlue, tipsStates);
            this.tipsOptions.SelectedElemChangedSound = "BeepSound";
            base.AddControl(tipsOptions);

            ShadowTextLabel difficultyLabel = new ShadowTextLabel(this, firstFont, "Difficulty", Color.White, Color.Black, 2, new Vector2(0.1f, 0.45f));
            base.AddControl(difficultyLabel);
            // The index is cast to GameDifficulty, so entries must stay in the same order as that
            // enum's values.
            List<string> difficulties = new List<string> { "Easy", "Medium", "Hard" };
            this.difficultyLevel = new ComboBox(this, new Vector2(0.45f, 0.45f), new Vector2(0.3f, 0.06f), firstFont, new Color(1, 1, 1, 0.7f), Color.DarkBlue, difficulties);
            this.difficultyLevel.SelectedElemChangedSound = "BeepSound";
            base.AddControl(difficultyLevel);

            ShadowTextLabel graphicsSettingsLabel = new ShadowTextLabel(this, firstFont, "Graphics Settings", Color.White, Color.Black, 2, new Vector2(0.1f, 0.55f));
            base.AddControl(graphicsSettingsLabel);
            // Cast to Graphics.GraphicsDetail by index, so the order must match that enum.
            List<string> graphicsSettingsOptions = new List<string> { "Low", "Medium", "High" };
            this.graphicsSettings = new ComboBox(this, new Vector2(0.45f, 0.55f), new Vector2(0.3f, 0.06f), firstFont, new Color(1, 1, 1, 0.7f), Color.DarkBlue, graphicsSettingsOptions);
            this.graphicsSettings.SelectedElemChangedSound = "BeepSound";
            base.AddControl(graphicsSettings);

            ShadowTextLabel screenResolutionLabel = new ShadowTextLabel(this, firstFont, "Screen Resolution", Color.White, Color.Black, 2, new Vector2(0.1f, 0.65f));
            base.AddControl(screenResolutionLabel);
            // Every entry must be "WIDTHxHEIGHT": GetResolutionIndex builds that form to find the
            // current mode, and GetResolution splits on the 'x' to parse it back.
            List<string> screenResolutionOptions = new List<string> { "800x600", 
                "1024x768", "1280x720", "1280x960", "1280x1024", "1366x768", 
                "1440x900", "1600x900", "1600x1200", "1920x1080" };
            this.screenResolution = new ComboBox(this, new Vector2(0.45f, 0.65f), new Vector2(0.3f, 0.06f), firstFont, new Color(1, 1, 1, 0.7f), Color.DarkBlue, screenResolutionOptions);
            this.screenResolution.SelectedElemChangedSound = "BeepSound";
            base.AddControl(screenResolution);

            ShadowTextLabel fullScreenLabel = new ShadowTextLabel(this, firstFont, "Full Screen Mode", Color.White, Color.Black, 2, new Vector2(0.1f, 0.75f));
            base.AddControl(fullScreenLabel);
            // Index 0 means full screen and 1 means windowed, both when loading in Activate and
            // when saving in the update handler.
            List<string> isFullScreenOptions = new List<string> { "FullScreen", "Windowed" };
            this.useFullscreen = new ComboBox(this, new Vector2(0.45f, 0.75f), new Vector2(0.3f, 0.06f), firstFont, new Color(1, 1, 1, 0.7f), Color.DarkBlue, isFullScreenOptions);
            this.useFullscreen.SelectedElemChangedSound = "BeepSound";
            base.AddControl(useFullscreen);

            float[] sizes = new float[] {1.0f, 1.5f, 1.25f };
            Color[] colors = new Color[] { Color.White, Color.LightBlue, Color.Blue};

            backButton = new ShadowTextButton(this, "Fonts/FrontendBigFont", "Go Back to Menu", sizes, colors, new Vector2(0.5f, 0.9f), GUILocation.Center);
            backButton.SetAnimationScale(true, 0.1f, 0.5f);
            base.AddControl(backButton);

            this.focusManagement = new FocusManagement(inputManager);
        }

        public override void Activate(InputType inputType)
        {
            // Clamping before integer division keeps the index in 0..10: a stored 73 gives 7
            // ("70"), 150 gives 10 and -5 gives 0; values that aren't multiples of ten round down.
            this.fxVolume.SelectedIndex = MathHelper.Clamp(this.setupInfo.User.Options.FXVolume, 0, 100) / 10;
            this.musicVolume.SelectedIndex = MathHelper.Clamp(this.setupInfo.User.Options.MusicVolume, 0, 100) / 10;
            this.tipsOptions.SelectedIndex = (int)this.setupInfo.User.Options.TipsShowing;
            this.difficultyLevel.SelectedIndex = (int)this.setupInfo.User.Options.Difficulty;
            // Exactly one box starts focused so the focus-navigation methods begin from the first
            // option.
            this.fxVolume.GainFocus();
            this.musicVolume.LoseFocus();
            this.tipsOptions.LoseFocus();
            this.difficultyLevel.LoseFocus();
            this.backButton.LoseFocus();

            this.graphicsSettings.SelectedIndex = (int)Graphics.GraphicsSettings.GraphicsDetailLevel;
            // A resolution not in the list makes GetResolutionIndex return -1, which is assigned
            // as is.
            this.screenResolution.SelectedIndex = GetResolutionIndex(Graphics.GraphicsSettings.ScreenResolutionX,
                Graphics.GraphicsSettings.ScreenResolutionY);
            this.graphicsSettings.LoseFocus();
            this.screenResolution.LoseFocus();
            this.useFullscreen.SelectedIndex = Graphics.GraphicsSettings.Fullscreen ? 0 : 1;
            this.useFullscreen.LoseFocus();

            // Reset so that only changes made during this visit can trigger the graphics-changed
            // message.
            this.graphicsChangedMessageNeeded = false;

            this.focusManagement.RestrictInputType(true, inputType);
            base.Activate(inputType);
        }

        protected override void RegisterCallbacks()
        {
            // Each subscription here has a matching removal in UnregisterCallbacks; if one is
            // missed, a handler stays attached after the screen leaves or is added twice on the
            // next registration.
            this.InputManager.KeyReleasedEvent += OnKeyReleased;
            this.InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            this.InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            this.backButton.ButtonPressedEvent += OnGoBackToMenu;
            // All seven boxes share one handler that rewrites every option, not just the one that
            // changed.
            this.fxVolume.SelectedElementChangedEvent += OnUpdateOptionsInUserProfile;
            this.musicVolume.SelectedElementChangedEvent += OnUpdateOptionsInUserProfile;
            this.tipsOptions.SelectedElementChangedEvent += OnUpdateOptionsInUserProfile;
            this.difficultyLevel.SelectedElementChangedEvent += OnUpdateOptionsInUserProfile;
            this.graphicsSettings.SelectedElementChangedEvent += OnUpdateOptionsInUserProfile;
            this.screenResolution.SelectedElementChangedEvent += OnUpdateOptionsInUserProfile;
            this.useFullscreen.SelectedElementChangedEvent += OnUpdateOptionsInUserProfile;

            this.focusManagement.RegisterCallbacks(true);
            // Up and down input calls OnFocusPrevControl and OnFocusNextControl respectively.
            this.focusManagement.UseUpAndDownControls(true, OnFocusPrevControl, OnFocusNextControl);
        }

        protected override void UnregisterCallbacks()
        {
            this.InputManager.KeyReleasedEvent -= OnKeyReleased;
            this.InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            this.InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            this.backButton.ButtonPressedEvent -= OnGoBackToMenu;
            this.fxVolume.SelectedElementChangedEvent -= OnUpdateOptionsInUserProfile;
            this.musicVolume.SelectedElementChangedEvent -= OnUpdateOptionsInUserProfile;
            this.tipsOptions.SelectedElementChangedEvent -= OnUpdateOptionsInUserProfile;
            this.difficultyLevel.SelectedElementChangedEvent -= OnUpdateOptionsInUserProfile;
            this.graphicsSettings.SelectedElementChangedEvent -= OnUpdateOptionsInUserProfile;
            this.screenResolution.SelectedElementChangedEvent -= OnUpdateOptionsInUserProfile;
            this.useFullscreen.SelectedElementChangedEvent -= OnUpdateOptionsInUserProfile;

            this.focusManagement.RegisterCallbacks(false);
            this.focusManagement.UseUpAndDownControls(false, OnFocusPrevControl, OnFocusNextControl);
        }

        public event ScreenEventDelegate GoBackToMainMenu;
        public event ScreenEventDelegate GoToGraphicsChangedMessage;

        /// <summary>
        /// Saves user options only when a user exists, but always saves graphics settings, then
        /// raises exactly one exit event; if that event has no subscriber, nothing further happens.
        /// </summary>
        private void SaveOptionsAndGoBackToMenu()
        {
            if (this.setupInfo.User != null)
            {
                this.setupInfo.User.SaveOptions();
            }
            Graphics.GraphicsSettings.SaveGraphicsSettings();

            if (!this.graphicsChangedMessageNeeded)
            {
                if (this.GoBackToMainMenu != null)
                {
                    this.GoBackToMainMenu(this);
                }
            }
            else
            {
                if (this.GoToGraphicsChangedMessage != null)
                {
                    this.GoToGraphicsChangedMessage(this);
                }
            }
        }

        /// <summary>
        /// For 1280 and 720 this looks up "1280x720" and returns its list position, or -1 if
        /// absent.
        /// </summary>
        private int GetResolutionIndex(int resX, int resY)
        {
            string str = resX.ToString() + 'x' + resY.ToString();
            return screenResolution.Options.IndexOf(str);
        }

        /// <summary>
        /// Splits at the first 'x': "1366x768" gives 1366 and 768; if either half fails to parse,
        /// both outputs become -1 together. The input must contain an 'x'.
        /// </summary>
        private void GetResolution(string resolution, out int resX, out int resY)
        {
            int index = resolution.IndexOf('x');

            string resolutionXStr = resolution.Substring(0, index);
            string resolutionYStr = resolution.Substring(index + 1);

            bool success1 = int.TryParse(resolutionXStr, out resX);
            bool success2 = int.TryParse(resolutionYStr, out resY);
            if (!success1 || !success2)
            {
                resX = -1;
                resY = -1;
            }
        }

        /// <summary>
        /// Keyboard release is ignored unless the keyboard is the input type this screen was
        /// activated for.
        /// </summary>
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            if (this.activeInputType != InputType.Keyboard)
            {
                return;
            }
            if (args.key == Keys.Escape)
            {
                SaveOptionsAndGoBackToMenu();
            }
        }

        /// <summary>
        /// The pad's player index is cast to InputType, so only the pad whose index matches the
        /// active input type can leave the screen.
        /// </summary>
        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            if (this.activeInputType != (InputType)args.playerIndex)
            {
                return;
            }
            SaveOptionsAndGoBackToMenu();
        }

        public void OnGoBackToMenu(object sender, EventArgs args)
        {
            SaveOptionsAndGoBackToMenu();
        }

        /// <summary>
        /// Without a user, user options, or an active screen the handler returns before touching
        /// anything, including the graphics settings.
        /// </summary>
        public void OnUpdateOptionsInUserProfile(object sender, EventArgs args)
        {
            if (this.setupInfo.User == null ||
                this.setupInfo.User.Options == null ||
                !this.Active)
            {
                return;
            }
            // Index to volume: index 5 stores 50.
            this.setupInfo.User.Options.FXVolume = this.fxVolume.SelectedIndex * 10;
            this.setupInfo.User.Options.MusicVolume = this.musicVolume.SelectedIndex * 10;
            this.setupInfo.User.Options.TipsShowing = (TipsShowingOptions)this.tipsOptions.SelectedIndex;
            this.setupInfo.User.Options.Difficulty = (GameDifficulty)this.difficultyLevel.SelectedIndex;

            // Detail level is applied directly and never raises the graphics-changed flag.
            Graphics.GraphicsSettings.GraphicsDetailLevel = (Graphics.GraphicsDetail)this.graphicsSettings.SelectedIndex;
            int resX, resY;
            GetResolution(this.screenResolution.SelectedElement, out resX, out resY);
            bool fullScreen = this.useFullscreen.SelectedIndex == 0;
            // Compared before the assignments below, so it tests the new selection against the
            // previously stored values. The |= keeps the flag set once true: switching 800x600 to
            // 1024x768 and back still leaves the message pending.
            this.graphicsChangedMessageNeeded |= fullScreen != Graphics.GraphicsSettings.Fullscreen ||
                resX != Graphics.GraphicsSettings.ScreenResolutionX ||
                resY != Graphics.GraphicsSettings.ScreenResolutionY;
            Graphics.GraphicsSettings.ScreenResolutionX = resX;
            Graphics.GraphicsSettings.ScreenResolutionY = resY;
            Graphics.GraphicsSettings.Fullscreen = fullScreen;
        }

        /// <summary>
        /// Takes the last control reporting focus; if none is focused it focuses the FX box and
        /// stops.
        /// </summary>
        public void OnFocusNextControl()
        {
            IControl focusedControl = null;
            foreach (IControl control in this.Controls)
            {
                if (control.Focus)
                {
                    focusedControl = control;
                }
            }
            if (focusedControl == null)
            {
                this.fxVolume.GainFocus();
                return;
            }
            int focusedIndex = GetControlIndex(focusedControl);

            focusedControl.LoseFocus();
            // Steps forward with wrap-around: with 16 controls, index 15 becomes 0.
            focusedIndex = (focusedIndex + 1) % this.Controls.Count;

            int nextFocusIndex = focusedIndex;
            // Skips null controls and controls not marked for gamepad iteration. After one full
            // lap with no match the loop ends, leaving nothing focused because the old control
            // already lost focus.
            do
            {
                IControl control = GetControl(focusedIndex);
                if (control != null && control.IterateOverItWithTheGamePad)
                {
                    control.GainFocus();
                    break;
                }
                focusedIndex = (focusedIndex + 1) % this.Controls.Count;
            } while (focusedIndex != nextFocusIndex);
        }

        /// <summary>
        /// Mirrors OnFocusNextControl, walking backwards through the controls.
        /// </summary>
        public void OnFocusPrevControl()
        {
            IControl focusedControl = null;
            foreach (IControl control in this.Controls)
            {
                if (control.Focus)
                {
                    focusedControl = control;
                }
            }
            if (focusedControl == null)
            {
                this.fxVolume.GainFocus();
                return;
            }
            int focusedIndex = GetControlIndex(focusedControl);
            focusedControl.LoseFocus();
            // Steps back with wrap-around: index 0 becomes Controls.Count - 1.
            focusedIndex = focusedIndex != 0 ? focusedIndex - 1 : this.Controls.Count - 1;

            int prevFocusIndex = focusedIndex;
            // Same lap-limited search as the forward case, moving toward lower indexes.
            do
            {
                IControl control = GetControl(focusedIndex);
                if (control != null && control.IterateOverItWithTheGamePad)
                {
                    control.GainFocus();
                    break;
                }
                focusedIndex = focusedIndex != 0 ? focusedIndex - 1 : this.Controls.Count - 1;
            } while (focusedIndex != prevFocusIndex);
        }
    }
}
