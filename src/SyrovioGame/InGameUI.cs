/*
 * Draws a running level's on-screen text from the game it was built with, and passes a win on to
 * WinGameEvent subscribers. Render builds one status line from player 0 and the game's shares. It
 * then adds a centred banner and key hints once the game is won or lost, and DrawCentered places
 * each text by its measured size.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Logic;
using SpyderSetupInfo;

namespace SyrovioGame
{
    public delegate void InGameUIDelegate(object sender);

    /// <summary>
    /// Shows the score, the multiplier, the lives, the claimed share and the time left of a game,
    /// and what the player can do when the game is won or lost.
    /// </summary>
    public class InGameUI
    {
        private Game game;

        public event InGameUIDelegate WinGameEvent;

        public InGameUI(Game game)
        {
            this.game = game;
        }

        /// <summary>
        /// The level has been won
        /// </summary>
        public void NotifyWin()
        {
            // Raising is skipped when nobody has subscribed.
            if (WinGameEvent != null)
                WinGameEvent(this);
        }

        public void Render(SpriteBatch spriteBatch, SpriteFont bigFont, SpriteFont mediumFont, Rectangle window)
        {
            Player player = game.PlayerManager.GetPlayer(0);
            // Shares are truncated to whole percents: a claimed share of 0.756 shows as 75%.
            string status = "Score: " + player.Score + "   x" + player.Multiplier + "   Lives: " + player.Lives +
                "   Claimed: " + (int)(game.ClaimedShare * 100) + "% of " + (int)(game.Level.TargetShare * 100) + "%";
            // Time left is rounded up, so 3.2 seconds shows as 4.
            if (game.GameType == GameType.TimeTrial)
                status += "   Time: " + (int)Math.Ceiling(game.TimeLeft);
            DrawCentered(spriteBatch, mediumFont, status, new Vector2(window.Center.X, 30));

            // Won is tested first, so if both flags were set only the win banner would show.
            if (game.Won)
            {
                DrawCentered(spriteBatch, bigFont, "Level Complete!", new Vector2(window.Center.X, window.Height * 0.42f));
                DrawCentered(spriteBatch, mediumFont, "Enter: Next Level   R: Play Again   Esc: Menu",
                    new Vector2(window.Center.X, window.Height * 0.52f));
            }
            else if (game.Lost)
            {
                DrawCentered(spriteBatch, bigFont, "Game Over", new Vector2(window.Center.X, window.Height * 0.42f));
                DrawCentered(spriteBatch, mediumFont, "Enter or R: Play Again   Esc: Menu",
                    new Vector2(window.Center.X, window.Height * 0.52f));
            }
        }

        private static void DrawCentered(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 center)
        {
            // Half the measured size is subtracted so the middle of the text, not its top-left
            // corner, lands on center.
            Vector2 topLeft = center - font.MeasureString(text) * 0.5f;
            // A black copy 2 pixels down and right is drawn first, leaving a shadow under the
            // white text drawn over it.
            spriteBatch.DrawString(font, text, topLeft + new Vector2(2), Color.Black);
            spriteBatch.DrawString(font, text, topLeft, Color.White);
        }
    }
}
