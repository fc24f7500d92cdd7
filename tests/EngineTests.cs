/*
 * Checks two engine pieces by direct calls, with no game running. Nested loading-progress ranges
 * must map a child's percentage onto the root. A combo box must respond to key presses only while
 * it has focus.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Shared.GameStateMachine;
using Shared.GUI2D;
using Shared.Input;

using Xunit;

namespace Syrovio.Tests
{
    public class EngineTests
    {
        [Fact]
        public void NestedProgressRangesLandOnTheirParents()
        {
            NestedLoadingProgressMgr root = new NestedLoadingProgressMgr();
            ILoadingProgressMgr states = NestedLoadingProgressMgr.StartRange(root, 40, 100);
            ILoadingProgressMgr screens = NestedLoadingProgressMgr.StartRange(states, 50, 100);

            NestedLoadingProgressMgr.ReportPercentage(screens, 50);
            // screens at 50% is 75 within states; states maps 40 to 100, so 40 + 0.75 × 60 = 85.
            Assert.Equal(85.0f, root.FinishPercentage);
            NestedLoadingProgressMgr.ReportPercentage(screens, 100);
            Assert.Equal(100.0f, root.FinishPercentage);
            // Passes only if a null manager is accepted without throwing.
            NestedLoadingProgressMgr.ReportPercentage(null, 10);
        }

        [Fact]
        public void AFocusedComboBoxStepsThroughItsOptionsWithLeftAndRight()
        {
            InputManager input = new InputManager();
            Screen screen = new Screen(null, null, null, input, new Rectangle(0, 0, 1280, 720), "Options");
            ComboBox comboBox = new ComboBox(screen, Vector2.Zero, Vector2.One, null, Color.White, Color.Black,
                new System.Collections.Generic.List<string> { "Low", "Medium", "High" });
            int changes = 0;
            comboBox.SelectedElementChangedEvent += (sender, args) => changes++;
            screen.AddControl(comboBox);
            screen.Activate(InputType.Keyboard);

            Press(input, Keys.Right);
            // Not focused yet, so the press leaves the first option selected.
            Assert.Equal(0, comboBox.SelectedIndex);

            comboBox.GainFocus();
            Press(input, Keys.Right);
            Press(input, Keys.Right);
            Press(input, Keys.Right);
            // The third Right stays on "High", so stepping stops at the last option instead of
            // wrapping.
            Assert.Equal("High", comboBox.SelectedElement);
            Press(input, Keys.Left);
            Assert.Equal(1, comboBox.SelectedIndex);
            // Four presses gave three changes, because the Right press that stayed on "High"
            // raised no event.
            Assert.Equal(3, changes);
        }

        private static void Press(InputManager input, Keys key)
        {
            GamePadState[] pads = new GamePadState[InputManager.NumGamePads];
            // A frame with the key down and then a frame with no keys, so the next call begins
            // from a released key.
            input.Update(new KeyboardState(key), pads);
            input.Update(new KeyboardState(), pads);
        }
    }
}
