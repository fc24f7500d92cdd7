/*
 * Asks the player to confirm quitting by showing a question with Yes and No buttons. It turns the
 * player's choice into one of two events, and the subscriber decides what happens next. Focus
 * starts on Yes each time the screen is activated, and left or right input moves it through
 * OnSelectNextControl. Yes raises QuitGameEvent; No or a pad's B or Back button raises
 * GoBackEvent. RegisterCallbacks and UnregisterCallbacks attach and detach the same handlers in
 * matching pairs.
 */
using System;
using System.Collections.Generic;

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

namespace SpyderFrontend
{
    public class ConfirmExitScreen : SpyderScreen
    {
        /// <summary>
        /// Moves focus in response to InputManager input; it is switched on and off along with the
        /// other handlers in RegisterCallbacks and UnregisterCallbacks.
        /// </summary>
        FocusManagement focusManagement;
        ShadowTextButton yesButton;
        ShadowTextButton noButton;

        public event ScreenEventDelegate QuitGameEvent;
        public event ScreenEventDelegate GoBackEvent;

        public ConfirmExitScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle windowRect,
            BackgroundScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, "Confirm Exit Window", backgroundScene)
        {
            ShadowTextLabel confirmLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont",
                "Are you sure that you want to quit?", Color.White, Color.Black, 2, new Vector2(0.5f, 0.4f), GUILocation.Center);
            Color[] usedColors = {
                Color.LightGray,
                Color.LightBlue,
                Color.Blue
                                  };
            // Both buttons share these three-element scale and colour arrays, so they look and
            // animate alike.
            float[] scales = { 1.00f, 1.50f, 1.25f };
            yesButton = new ShadowTextButton(this, "Fonts/FrontendBigFont", "Yes", scales, usedColors, new Vector2(0.3f, 0.6f), GUILocation.Center);
            noButton = new ShadowTextButton(this, "Fonts/FrontendBigFont", "No", scales, usedColors, new Vector2(0.7f, 0.6f), GUILocation.Center);
            yesButton.SetAnimationScale(true, 0.1f, 0.5f) ;
            noButton.SetAnimationScale(true, 0.1f, 0.5f);

            base.AddControl(confirmLabel);
            base.AddControl(yesButton);
            base.AddControl(noButton);

            focusManagement = new FocusManagement(InputManager);
        }

        public override void LoadResources()
        {
            base.LoadResources();
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);
            
            // Resetting focus here makes Yes the selected choice every time the screen opens,
            // whatever had focus when it last closed.
            yesButton.GainFocus();
            noButton.LoseFocus();

            List<InputType> validInputTypes = new List<InputType>();
            // The bound includes Mouse. The loop adds every InputType whose integer value runs
            // from 0 up to Mouse's value, so if Mouse were 5 the list would hold 0 through 5. The
            // same list instance is handed to both buttons.
            for (int i = 0; i < (int)InputType.Mouse + 1; i++)
                validInputTypes.Add((InputType)i);
            yesButton.ValidInputTypes = validInputTypes;
            noButton.ValidInputTypes = validInputTypes;
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        protected override void RegisterCallbacks()
        {
            focusManagement.RegisterCallbacks(true);

            // Both directions map to the same toggle: with only two buttons, moving left or right
            // always lands on the other one.
            focusManagement.UseLeftAndRightControls(true, OnSelectNextControl, OnSelectNextControl);

            InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);

            yesButton.ButtonPressedEvent += new OnButtonPressed(OnQuitEvent);
            noButton.ButtonPressedEvent += new OnButtonPressed(OnGoBackEvent);
        }

        protected override void UnregisterCallbacks()
        {
            focusManagement.RegisterCallbacks(false);

            focusManagement.UseLeftAndRightControls(false, OnSelectNextControl, OnSelectNextControl);

            // Removing a freshly built delegate works because C# delegate removal matches on
            // target and method, not on the instance. Each line here undoes its counterpart in
            // RegisterCallbacks.
            InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);

            yesButton.ButtonPressedEvent -= new OnButtonPressed(OnQuitEvent);
            noButton.ButtonPressedEvent -= new OnButtonPressed(OnGoBackEvent);
        }

        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);
        }

        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            base.Render(elapsedInSecs, finalRenderTarget);
        }

        /// <summary>
        /// This handler does not compare args.playerIndex with the active input type, unlike the
        /// credits and help screens. B or Back from any pad goes back.
        /// </summary>
        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            if (GoBackEvent != null)
                GoBackEvent(this);
        }

        public void OnGoBackEvent(object sender, EventArgs args)
        {
            //If that player pressed B or clicked on "No"

            if (GoBackEvent != null)
                GoBackEvent(this);
        }

        public void OnQuitEvent(object sender, EventArgs args)
        {
            //if that player pressed A or clicked on "Yes"

            if (QuitGameEvent != null)
                QuitGameEvent(this);
        }

        /// <summary>
        /// If Yes has focus, No takes it. In every other case, including neither button having
        /// focus, Yes takes focus and No loses it.
        /// </summary>
        public void OnSelectNextControl()
        {
            if (yesButton.Focus)
            {
                yesButton.LoseFocus();
                noButton.GainFocus();
            }
            else
            {
                yesButton.GainFocus();
                noButton.LoseFocus();
            }
        }
    }
}
