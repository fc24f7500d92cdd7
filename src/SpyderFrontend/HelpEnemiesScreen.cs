/*
 * Shows one page of enemy help at a time, taken from the levels whose help description is flagged
 * to be shown, each page being an image and five lines of text. The constructor gathers those
 * descriptions and builds the controls from the first one, LoadResources loads one texture per
 * description into a parallel list, and Activate restarts at the first page. Keyboard, gamepad and
 * mouse input either advance to the next page, stopping at the last, or raise GoBackToMainMenu.
 * RenderBackground draws a lavender frame behind the current image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Shared.GUI2D;
using SpyderSetupInfo;
using Shared.Input;
using Shared.Graphics;
using Shared.Utils;

namespace SpyderFrontend
{
    public class HelpEnemiesScreen : SpyderScreen
    {        
        /// <summary>
        /// Each label shares its position with one of the buttons below; Activate shows either the
        /// labels or the buttons depending on the input type.
        /// </summary>
        private ShadowTextLabel backLabel;
        private ShadowTextLabel nextLabel;
        private Button backButton;
        private Button nextButton;

        /// <summary>
        /// The image control and the five text lines are only created when at least one help
        /// description exists, and stay null otherwise.
        /// </summary>
        private Label image;
        private ShadowTextLabel line1;
        private ShadowTextLabel line2;
        private ShadowTextLabel line3;
        private ShadowTextLabel line4;
        private ShadowTextLabel line5;

        /// <summary>
        /// listImages is filled in the same order as listHelpScreens, so both are read with the
        /// same index; currScreen is that index, with -1 meaning no page has been shown yet.
        /// </summary>
        private List<LevelHelpScreenDesc> listHelpScreens = new List<LevelHelpScreenDesc>();
        private List<Texture2D> listImages = new List<Texture2D>();
        private int currScreen;

        public HelpEnemiesScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect,
                    GameSetupInfo setupInfo, BackgroundScene backgroundScene)
            : base (content, graphics, spriteBatch, inputManager, windowRect, "How to Play", backgroundScene)
        {
            string fontForHelpInfo = "Fonts/FrontendMediumFont";

            ShadowTextLabel headingLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", "Enemies Help", Color.White, Color.Black, 2,
                new Vector2(0.5f, 0.075f), GUILocation.Center);
            AddControl(headingLabel);

            this.backLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", "B to Go Back", Color.LightBlue, Color.Black, 2,
                new Vector2(0.25f, 0.9f), GUILocation.Center);
            AddControl(backLabel);

            nextLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", "A to Next Screen", Color.LightBlue, Color.Black, 2,
                new Vector2(0.75f, 0.9f), GUILocation.Center);
            AddControl(nextLabel);

            // the mouse presses the buttons, shown in place of the labels
            float[] sizes = new float[] { 1.0f, 1.25f, 1.1f };
            Color[] colors = new Color[] { Color.LightBlue, Color.White, Color.Blue };
            backButton = new ShadowTextButton(this, "Fonts/FrontendMediumFont", "Press here to Go Back", sizes, colors,
                new Vector2(0.25f, 0.9f), GUILocation.Center);
            AddControl(backButton);
            nextButton = new ShadowTextButton(this, "Fonts/FrontendMediumFont", "Press here to Next Screen", sizes, colors,
                new Vector2(0.75f, 0.9f), GUILocation.Center);
            AddControl(nextButton);

            GenerateListOfScreenDescs();

            // With no flagged levels nothing else is built; SelectNextHelpScreen then never gets
            // past -1, so the null controls are never touched.
            if (listHelpScreens.Count > 0)
            {
                String imageName = listHelpScreens[0].Image.Filename;
                image = new Label(this, imageName, new Vector2(0.5f, 0.3f), GUILocation.Center);
                AddControl(image);

                line1 = new ShadowTextLabel(this, fontForHelpInfo, listHelpScreens[0].Line1, Color.White, Color.Black, 2,
                    new Vector2(0.5f, 0.55f), GUILocation.Center);
                AddControl(line1);
                line2 = new ShadowTextLabel(this, fontForHelpInfo, listHelpScreens[0].Line2, Color.White, Color.Black, 2,
                    new Vector2(0.5f, 0.6f), GUILocation.Center);
                AddControl(line2);
                line3 = new ShadowTextLabel(this, fontForHelpInfo, listHelpScreens[0].Line3, Color.White, Color.Black, 2,
                    new Vector2(0.5f, 0.65f), GUILocation.Center);
                AddControl(line3);
                line4 = new ShadowTextLabel(this, fontForHelpInfo, listHelpScreens[0].Line4, Color.White, Color.Black, 2,
                    new Vector2(0.5f, 0.7f), GUILocation.Center);
                AddControl(line4);
                line5 = new ShadowTextLabel(this, fontForHelpInfo, listHelpScreens[0].Line5, Color.White, Color.Black, 2,
                    new Vector2(0.5f, 0.75f), GUILocation.Center);
                AddControl(line5);
            }
        }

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
            // Buttons are shown only for mouse input and the labels in every other case, which
            // also undoes any hiding of the next prompt from an earlier visit to the last page.
            backButton.Visible = inputType == InputType.Mouse;
            nextButton.Visible = backButton.Visible;
            backLabel.Visible = !backButton.Visible;
            nextLabel.Visible = !nextButton.Visible;
            
            // Starting at -1 and advancing once shows page 0, so each activation begins from the
            // first page.
            currScreen = -1;
            SelectNextHelpScreen();
        }

        /// <summary>
        /// UnregisterCallbacks removes exactly these six handlers; keep both lists matched when
        /// adding input.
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
        
        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= OnKeyReleased;
            InputManager.AGamePadButtonReleasedEvent -= OnGamePadGoToNextHelpScreen;
            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            backButton.ButtonPressedEvent -= OnBackButtonPressed;
            nextButton.ButtonPressedEvent -= OnNextButtonPressed;
        }

        public override void LoadResources()
        {
            base.LoadResources();

            for (int i = 0; i < listHelpScreens.Count; ++i)
            {
                Texture2D loadedImage = null;
                try
                {
                    String imageName = listHelpScreens[i].Image.Filename;
                    loadedImage = ContentManager.Load<Texture2D>(imageName);
                }
                catch (System.Exception ex)
                {
                    Log.WriteLine("Error loading image from " + listHelpScreens[i].Image.Filename);
                    Log.WriteLine(ex.ToString());
                }
                // A failed load is logged and a null is still added, keeping listImages aligned
                // with listHelpScreens; that page's image texture is then null and
                // RenderBackground draws no frame for it.
                listImages.Add(loadedImage);
            }
            
        }

        public event ScreenEventDelegate GoBackToMainMenu;

        /// <summary>
        /// Collects, in level order, the help description of each level whose ShowHelpScreen flag
        /// is set.
        /// </summary>
        private void GenerateListOfScreenDescs()
        {
            LevelManager levelManager = LevelManager.Instance;
            for (int i = 0; i < levelManager.TotalGameLevels; ++i)
            {
                if (levelManager.GameLevels[i].HelpScreenDesc.ShowHelpScreen)
                {
                    listHelpScreens.Add(levelManager.GameLevels[i].HelpScreenDesc);
                }
            }
        }

        private void SelectNextHelpScreen()
        {
            // Advances by one but clamps to the last index: with three pages, repeated calls give
            // 0, 1, 2, 2. With an empty list the result is min(0, -1) = -1, so the body is
            // skipped.
            currScreen = Math.Min(currScreen + 1, listHelpScreens.Count - 1);
            if (currScreen >= 0)
            {
                LevelHelpScreenDesc desc = listHelpScreens[currScreen];

                // Reads listImages at the same index, so LoadResources must have run before a page
                // is selected.
                image.Texture = listImages[currScreen];
                line1.Text = desc.Line1;
                line2.Text = desc.Line2;
                line3.Text = desc.Line3;
                line4.Text = desc.Line4;
                line5.Text = desc.Line5;

                // On the last page the next prompt is hidden; pressing next again just redisplays
                // the same page.
                if (currScreen == listHelpScreens.Count - 1)
                {
                    nextLabel.Visible = false;
                    nextButton.Visible = false;
                }
            }
        }

        protected override void RenderBackground(float elapsedInSecs)
        {
            base.RenderBackground(elapsedInSecs);

            if (image == null || image.Texture == null)
            {
                return;
            }

            int imageWidth = image.Texture.Width;
            int imageHeight = image.Texture.Height;

            // The image control's position is a fraction of the window and marks its centre.
            // Example: window at (0,0) of 1280x720, texture 400x200, position (0.5, 0.3): left =
            // 640 - 200 = 440 and top = 216 - 100 = 116.
            int left = WindowRect.X + (int)(image.Pos.X * WindowRect.Width) - imageWidth / 2;
            int top = WindowRect.Y + (int)(image.Pos.Y * WindowRect.Height) - imageHeight / 2;

            // Growing the rectangle by 5 pixels on each side leaves a 5-pixel lavender border
            // around the image; in the example it becomes 410x210 at (435, 111).
            left -= 5;
            top -= 5;
            imageWidth += 10;
            imageHeight += 10;

            SpriteBatch.Draw(PlainColorTexture.PlainTexture, 
                new Rectangle(left, top, imageWidth, imageHeight), 
                Color.Lavender);
        }

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Key releases are ignored unless the screen was activated for the keyboard.
            if (activeInputType != InputType.Keyboard)
            {
                return;
            }

            if (args.key == Keys.Escape)
            {
                if (GoBackToMainMenu != null)
                {
                    GoBackToMainMenu(this);
                }
            }
            else if (args.key == Keys.Enter)
            {
                SelectNextHelpScreen();
            }
        }

        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // The active input type's numeric value is compared with the pad's player index, so
            // only the pad whose index matches it is acted on.
            if ((int)activeInputType != (int)args.playerIndex)
            {
                return;
            }

            // go back to main menu
            if (GoBackToMainMenu != null)
            {
                GoBackToMainMenu(this);
            }
        }

        public void OnGamePadGoToNextHelpScreen(object sender, GamePadEventArgs args)
        {
            if ((int)activeInputType != (int)args.playerIndex)
            {
                return;
            }

            // go to next help screen
            SelectNextHelpScreen();
        }

        /// <summary>
        /// Button presses are not filtered by input type; the buttons are only visible when the
        /// screen was activated for the mouse.
        /// </summary>
        public void OnBackButtonPressed(object sender, EventArgs args)
        {
            // callback
            if (GoBackToMainMenu != null)
            {
                GoBackToMainMenu(this);
            }
        }

        public void OnNextButtonPressed(object sender, EventArgs args)
        {
            SelectNextHelpScreen();
        }
    }
}
