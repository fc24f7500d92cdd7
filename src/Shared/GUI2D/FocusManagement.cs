using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Shared.Input;

namespace Shared.GUI2D
{
    public delegate void FocusChangeDelegate();

    /// <summary>
    /// Turns the arrow keys, the pads' D-pad and left thumbstick into calls to the delegates
    /// that move the focus up, down, left or right.
    /// </summary>
    public class FocusManagement
    {
        public const float ThumbStickThreshold = 0.5f;

        private InputManager inputManager;
        private FocusChangeDelegate upControl;
        private FocusChangeDelegate downControl;
        private FocusChangeDelegate leftControl;
        private FocusChangeDelegate rightControl;
        private bool restrictInputType;
        private InputType allowedInputType;
        private Point[] lastDirections = new Point[InputManager.NumGamePads];

        public FocusManagement(InputManager inputManager)
        {
            this.inputManager = inputManager;
        }

        #region Public Methods
        public void RegisterCallbacks(bool register)
        {
            if (register)
            {
                inputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);
                inputManager.GamePadUpdateEvent += new OnGamePadEvent(OnGamePadUpdate);
            }
            else
            {
                inputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);
                inputManager.GamePadUpdateEvent -= new OnGamePadEvent(OnGamePadUpdate);
            }
        }

        /// <summary>
        /// Adds (or removes, when use is false) the delegates called for up and down
        /// </summary>
        public void UseUpAndDownControls(bool use, FocusChangeDelegate up, FocusChangeDelegate down)
        {
            if (use)
            {
                upControl += up;
                downControl += down;
            }
            else
            {
                upControl -= up;
                downControl -= down;
            }
        }

        /// <summary>
        /// Adds (or removes, when use is false) the delegates called for left and right
        /// </summary>
        public void UseLeftAndRightControls(bool use, FocusChangeDelegate left, FocusChangeDelegate right)
        {
            if (use)
            {
                leftControl += left;
                rightControl += right;
            }
            else
            {
                leftControl -= left;
                rightControl -= right;
            }
        }

        /// <summary>
        /// When restrict is true, only that input moves the focus
        /// </summary>
        public void RestrictInputType(bool restrict, InputType inputType)
        {
            restrictInputType = restrict;
            allowedInputType = inputType;
        }
        #endregion

        #region Event handlers
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            if (restrictInputType && allowedInputType != InputType.Keyboard)
                return;

            switch (args.key)
            {
                case Keys.Up: Call(upControl); break;
                case Keys.Down: Call(downControl); break;
                case Keys.Left: Call(leftControl); break;
                case Keys.Right: Call(rightControl); break;
            }
        }

        /// <summary>
        /// Moves the focus once each time the D-pad or the thumbstick is pushed towards a side
        /// </summary>
        public void OnGamePadUpdate(object sender, GamePadEventArgs args)
        {
            if (restrictInputType && (int)allowedInputType != (int)args.playerIndex)
                return;

            Point direction = GetDirection(args.state);
            Point last = lastDirections[(int)args.playerIndex];
            lastDirections[(int)args.playerIndex] = direction;

            if (direction.Y != last.Y && direction.Y != 0)
                Call(direction.Y < 0 ? upControl : downControl);
            if (direction.X != last.X && direction.X != 0)
                Call(direction.X < 0 ? leftControl : rightControl);
        }
        #endregion

        /// <summary>
        /// The side the pad points to: x -1 left, 1 right; y -1 up, 1 down
        /// </summary>
        public static Point GetDirection(GamePadState state)
        {
            Vector2 stick = state.ThumbSticks.Left;
            int x = 0;
            int y = 0;

            if (state.DPad.Left == ButtonState.Pressed || stick.X < -ThumbStickThreshold)
                x = -1;
            else if (state.DPad.Right == ButtonState.Pressed || stick.X > ThumbStickThreshold)
                x = 1;

            if (state.DPad.Up == ButtonState.Pressed || stick.Y > ThumbStickThreshold)
                y = -1;
            else if (state.DPad.Down == ButtonState.Pressed || stick.Y < -ThumbStickThreshold)
                y = 1;

            return new Point(x, y);
        }

        private static void Call(FocusChangeDelegate control)
        {
            if (control != null)
                control();
        }
    }
}
