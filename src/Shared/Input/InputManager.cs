using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Shared.Input
{
    #region Enums
    /// <summary>
    /// The inputs a player can use. The first four are the pads and equal PlayerIndex.One..Four.
    /// </summary>
    public enum InputType
    {
        GamePad = 0,
        GamePad2,
        GamePad3,
        GamePad4,
        Keyboard,
        Mouse,
        CombinedInput
    }
    #endregion

    #region Event arguments and delegates
    public class KeyEventArgs : EventArgs
    {
        public Keys key;

        public KeyEventArgs(Keys key)
        {
            this.key = key;
        }
    }

    public class GamePadEventArgs : EventArgs
    {
        public PlayerIndex playerIndex;
        public GamePadState state;

        public GamePadEventArgs(PlayerIndex playerIndex, GamePadState state)
        {
            this.playerIndex = playerIndex;
            this.state = state;
        }
    }

    public delegate void OnKeyEvent(object sender, KeyEventArgs args);
    public delegate void OnGamePadEvent(object sender, GamePadEventArgs args);
    #endregion

    /// <summary>
    /// Reads the keyboard, the mouse and the four pads once a frame and raises an event
    /// for each key and button released. Handlers added while an event is being raised
    /// do not receive it, so a release only acts on the screen that was active when it happened.
    /// </summary>
    public class InputManager
    {
        public const int NumGamePads = 4;

        private KeyboardState keyboardState;
        private GamePadState[] gamePadStates = new GamePadState[NumGamePads];

        public event OnKeyEvent KeyReleasedEvent;
        public event OnGamePadEvent AGamePadButtonReleasedEvent;
        public event OnGamePadEvent BGamePadButtonReleasedEvent;
        public event OnGamePadEvent XGamePadButtonReleasedEvent;
        public event OnGamePadEvent YGamePadButtonReleasedEvent;
        public event OnGamePadEvent BackGamePadButtonReleasedEvent;
        public event OnGamePadEvent StartGamePadButtonReleasedEvent;
        public event OnGamePadEvent GamePadUpdateEvent;

        /// <summary>
        /// The state of the mouse read on the last update
        /// </summary>
        public MouseState MouseState { get; private set; }

        /// <summary>
        /// Whether the key is held down
        /// </summary>
        public bool IsKeyDown(Keys key)
        {
            return keyboardState.IsKeyDown(key);
        }

        /// <summary>
        /// The state of the pad read on the last update
        /// </summary>
        public GamePadState GetGamePadState(PlayerIndex playerIndex)
        {
            return gamePadStates[(int)playerIndex];
        }

        /// <summary>
        /// Reads the devices and raises the events
        /// </summary>
        public void Update()
        {
            GamePadState[] pads = new GamePadState[NumGamePads];
            for (int i = 0; i < NumGamePads; ++i)
                pads[i] = GamePad.GetState((PlayerIndex)i);

            MouseState = Mouse.GetState();
            Update(Keyboard.GetState(), pads);
        }

        /// <summary>
        /// Takes the given states as the new ones and raises the events
        /// </summary>
        public void Update(KeyboardState newKeyboardState, GamePadState[] newGamePadStates)
        {
            KeyboardState oldKeyboardState = keyboardState;
            keyboardState = newKeyboardState;

            foreach (Keys key in oldKeyboardState.GetPressedKeys())
            {
                if (newKeyboardState.IsKeyUp(key) && KeyReleasedEvent != null)
                    KeyReleasedEvent(this, new KeyEventArgs(key));
            }

            for (int i = 0; i < NumGamePads; ++i)
            {
                GamePadState oldState = gamePadStates[i];
                GamePadState newState = newGamePadStates[i];
                gamePadStates[i] = newState;

                GamePadEventArgs args = new GamePadEventArgs((PlayerIndex)i, newState);
                RaiseIfReleased(AGamePadButtonReleasedEvent, Buttons.A, oldState, newState, args);
                RaiseIfReleased(BGamePadButtonReleasedEvent, Buttons.B, oldState, newState, args);
                RaiseIfReleased(XGamePadButtonReleasedEvent, Buttons.X, oldState, newState, args);
                RaiseIfReleased(YGamePadButtonReleasedEvent, Buttons.Y, oldState, newState, args);
                RaiseIfReleased(BackGamePadButtonReleasedEvent, Buttons.Back, oldState, newState, args);
                RaiseIfReleased(StartGamePadButtonReleasedEvent, Buttons.Start, oldState, newState, args);

                if (newState.IsConnected && GamePadUpdateEvent != null)
                    GamePadUpdateEvent(this, args);
            }
        }

        private void RaiseIfReleased(OnGamePadEvent gamePadEvent, Buttons button,
            GamePadState oldState, GamePadState newState, GamePadEventArgs args)
        {
            if (oldState.IsButtonDown(button) && newState.IsButtonUp(button) && gamePadEvent != null)
                gamePadEvent(this, args);
        }
    }
}
