/*
 * Draws a level-selection button whose scale eases toward a value set by its state, fitted to its
 * image's aspect, with an optional three-star rating and a lock overlay when disabled. Update
 * chooses the target scale from the button state and moves currSize toward it over TimeToReachSize
 * seconds. Render and PointInButton both compute a rectangle from DefaultWidth/DefaultHeight, the
 * image aspect, currSize and the location mode, so the clickable area follows the animation.
 * LoadResources must run before Render, which draws the font-independent star and lock textures it
 * loads.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Shared.GUI2D;
using SpyderSetupInfo;

namespace SpyderFrontend
{
	/// <summary>
	/// The sizes array must hold an entry at each GUIButtonState index that is used: NotSelected,
	/// MouseOver and Selected.
	/// </summary>
	public class LevelButton : Button
	{
        /// <summary>
        /// The image's longer side is fitted to 128 pixels before currSize scales it.
        /// </summary>
        public const int DefaultWidth = 128;
        public const int DefaultHeight = 128;

        /// <summary>
        /// In seconds; also the span of every new animation, since a new target restarts the timer.
        /// </summary>
        public const float TimeToReachSize = 0.2f; //normally a small fraction of a second

		/* Stars of difficulty */
        public const float RatingRelativePosX = 0.2f;
        /// <summary>
        /// Fractions of the drawn button: stars start 20% of the width in from the left and 70% of
        /// the height down.
        /// </summary>
        public const float RatingRelativePosY = 0.7f;

        //currSize is a float that can take three values and ease in between other ones
        private float currSize = 1.0f;

        //the target value that currSize should reach
        private float currTargetSize = 1.0f;
        
        //these are the different sizes the widths can take as the button changes state
        private float[] sizes;

        //when current size is != target size, the elapsed time since the currSize needs to reach currentTargetSize
        private float timeChangingSize = 0.0f;
       
        //level rating
        private GameRating rating = GameRating.NotRated;

        //when true, we must show a rating
        private bool showRating = false;
        /// <summary>
        /// The font is loaded from fontName in LoadResources.
        /// </summary>
        private string fontName;
        private SpriteFont font;
        private Texture2D lockedTexture;
        private Texture2D starFull;
        private Texture2D starEmpty;

        public bool ShowRating
        {
            get { return showRating; }
            set { showRating = value; }
        }

        /// <summary>
        /// RenderRating reads this on every draw, so a change shows on the next frame when
        /// ShowRating is true.
        /// </summary>
        public GameRating Rating
        {
            get { return rating; }
            set { rating = value; }
        }

        //this constructor is used by levels controls
        //makes no sense when there is only one size
        public LevelButton(Screen screen, string[] imageNames, Vector2 pos, GUILocation location, float[] sizes, string ratingFontName) :
                           base(screen, imageNames, pos, location)
        {
            // Keeps the caller's array reference and starts at the NotSelected scale, so there is
            // no animation on the first frame. A null or too-short array throws here.
            this.sizes = sizes;
            this.currSize = sizes[(int)GUIButtonState.NotSelected];

            fontName = ratingFontName;
        }

        //this constructor is used by levels controls
        //left position is assumed
        //makes no sense when there is only one size
        public LevelButton(Screen screen, string[] imageNames, Vector2 pos, float[] sizes, string ratingFontName) :
                           base(screen, imageNames, pos)
        {
            // Same setup as the other constructor; the base two-argument overload sets the
            // position without a location argument.
            this.sizes = sizes;
            this.currSize = sizes[(int)GUIButtonState.NotSelected];

            fontName = ratingFontName;
        }

		/// <summary>
		/// Loads the rating font and the lock and star textures through the screen's
		/// ContentManager.
		/// </summary>
		public override void LoadResources()
		{
            base.LoadResources();
            this.font = screen.ContentManager.Load<SpriteFont>(fontName);
            this.lockedTexture = screen.ContentManager.Load<Texture2D>("Frontend/Labels/locked");
            this.starFull = screen.ContentManager.Load<Texture2D>("Frontend/Labels/StarFull");
            this.starEmpty = screen.ContentManager.Load<Texture2D>("Frontend/Labels/StarEmpty");
		}

		public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            /* Obtain current top size in base to button state */
            float topSize = currTargetSize; //inital size for this frame

            // topSize defaults to the current target, so any state not listed keeps the animation
            // heading where it was.
            switch (buttonState)
            {
                case GUIButtonState.NotSelected:
                    {
                        topSize = sizes[(int)GUIButtonState.NotSelected];
                        break;
                    }
                case GUIButtonState.MouseOver:
                    {
                        topSize = sizes[(int)GUIButtonState.MouseOver];
                        break;
                    }
                case GUIButtonState.Selected:
                    {
                        topSize = sizes[(int)GUIButtonState.Selected];
                        break;
                    }
            }

            /* Determine if this is a new top size */
            if (topSize != currTargetSize)
            {
                currTargetSize = topSize;
                timeChangingSize = 0.0f;
            }

            /* Change sizes */ 
            if (currTargetSize != currSize)
            {
                if (timeChangingSize >= TimeToReachSize)
                {
                    currSize = currTargetSize;
                }
                else
                {
                    // Each step covers deltaTime/(remaining time) of the remaining gap, which
                    // moves linearly at a steady frame rate. Example, 1.0 to 1.25 at 0.05 s
                    // frames: 0.25 of 0.25 gives 1.0625, then 1/3 of 0.1875 gives 1.125, then 1/2
                    // gives 1.1875, then the fraction reaches 1 and the scale lands on 1.25. Min
                    // caps the fraction at 1, so a long frame jumps straight to the target.
                    float remainingTimePercent = Math.Min(deltaTime / (TimeToReachSize - timeChangingSize), 1.0f);
                    float diff = currTargetSize - currSize;

                    float changeWeNeed = diff * remainingTimePercent;

                    currSize += changeWeNeed;
                    timeChangingSize += deltaTime;
                }
            }
        }

        public override void Render(float elapsedInSecs)
        {
            if (!visible)
                return;
            
            // The image for the current state is drawn; a state outside the three listed leaves it
            // null.
            Texture2D image = null;

            switch (buttonState)
            {
                case GUIButtonState.NotSelected:
                    {
                        image = images[(int)GUIButtonState.NotSelected];
                        break;
                    }
                case GUIButtonState.MouseOver:
                    {
                        image = images[(int)GUIButtonState.MouseOver];
                        break;
                    }
                case GUIButtonState.Selected:
                    {
                        image = images[(int)GUIButtonState.Selected];
                        break;
                    }
            }

            /* Determine current size */
            int width = LevelButton.DefaultWidth;
            int height = LevelButton.DefaultHeight;

            /* Adjust for the image aspect */
            if (image.Width >= image.Height)
            {
                height = LevelButton.DefaultWidth * image.Height / image.Width;
            }
            else
            {
                width = LevelButton.DefaultHeight * image.Width / image.Height;
            }

            width = (int)(width * currSize);
            height = (int)(height * currSize);

            /* Determine current XY origin */
            int currX = 0;
            int currY = 0;

            // LeftUp uses the window position as the top-left corner; Center subtracts half the
            // scaled size, so the animation grows around the centre. Any other location draws at
            // (0, 0).
            switch (location)
            {
                case GUILocation.LeftUp:
                    {
                        currX = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                        currY = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

                        break;
                    }
                case GUILocation.Center:
                    {
                        currX = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X) - (int)(0.5f * width);
                        currY = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y) - (int)(0.5f * height);

                        break;
                    }
            }

            // A disabled button is tinted gray and then gets the lock overlay below.
            Color color = this.enabled ? Color.White : Color.Gray;

            /* Obtain destination rectangle */
            Rectangle destination = new Rectangle(currX, currY, width, height);
            screen.SpriteBatch.Draw(image, destination, color);

            if (this.showRating)
            {
                // Stars are placed relative to the scaled rectangle, so they grow and shrink with
                // the button.
                RenderRating(currX, currY, width, height);
            }

            /* Show the locked image if not enabled */
            if (!this.enabled)
            {
                // The lock is squared to the shorter side and centred. Example: 160x80 moves right
                // by 40 and becomes 80x80.
                if (destination.Width > destination.Height)
                {
                    destination.X += (destination.Width - destination.Height) / 2;
                    destination.Width = destination.Height;
                }
                else
                {
                    destination.Y += (destination.Height - destination.Width) / 2;
                    destination.Height = destination.Width;

                }

                screen.SpriteBatch.Draw(lockedTexture, destination, Color.White);
            }
        }

        /// <summary>
        /// Repeats Render's geometry for hit testing, using the NotSelected image's aspect and the
        /// current animated scale. Location modes other than LeftUp and Center never report a hit.
        /// </summary>
        public override bool PointInButton(int x, int y)
        {
            /* Determine current size */
            int width = LevelButton.DefaultWidth;
            int height = LevelButton.DefaultHeight;

            /* Adjust for the image aspect */
            if (images[(int)GUIButtonState.NotSelected].Width >= images[(int)GUIButtonState.NotSelected].Height)
            {
                height = LevelButton.DefaultWidth * images[(int)GUIButtonState.NotSelected].Height / images[(int)GUIButtonState.NotSelected].Width;
            }
            else
            {
                width = LevelButton.DefaultHeight * images[(int)GUIButtonState.NotSelected].Width / images[(int)GUIButtonState.NotSelected].Height;
            }

            width = (int)(width * currSize);
            height = (int)(height * currSize);

            switch (location)
            {
                case GUILocation.LeftUp:
                    {
                        int currX = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                        int currY = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

                        return (x >= currX && y >= currY && (x - currX) < width && (y - currY) < height);
                    }
                case GUILocation.Center:
                    {
                        int currX = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                        int currY = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

                        // The centre test spans [centre - half, centre + half) on each axis, using
                        // integer halves of the scaled size.
                        int halfWidth = width/2;
                        int halfHeight = height/2;

                        return (x >= currX - halfWidth && y >= currY - halfHeight && 
                                x < currX + halfWidth && y < currY + halfHeight);
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Reads the first three entries of the converted rating as full or empty stars and draws
        /// them side by side. Example, a 160x80 rectangle: the border is 32, stars start 56 below
        /// the top, and each star is round(96/3) = 32 px square, drawn at x+32, x+64 and x+96,
        /// filling the middle 60% of the width.
        /// </summary>
        private void RenderRating(int x, int y, int width, int height)
        {
            bool[] stars = GameConstants.ConvertRatingToStars(this.rating);
            int fromBorders = (int)(LevelButton.RatingRelativePosX * width);
                                      
            /* First star */
            int posX = x + fromBorders;
            int posY = y + (int) (LevelButton.RatingRelativePosY * height);

            int starWidth = (int)Math.Round((width - 2 * fromBorders) / 3.0f);

            Texture2D starTexture = stars[0] ? starFull : starEmpty;
            screen.SpriteBatch.Draw(starTexture,
                                    new Rectangle(posX, posY, starWidth, starWidth),
                                    Color.White);
            
            /* Second star */

            starTexture = stars[1] ? starFull : starEmpty;
            screen.SpriteBatch.Draw(starTexture,
                                    new Rectangle(posX + starWidth, posY, starWidth, starWidth),
                                    Color.White);

            /* Third star */

            starTexture = stars[2] ? starFull : starEmpty;
            screen.SpriteBatch.Draw(starTexture,
                                    new Rectangle(posX + 2 * starWidth, posY, starWidth, starWidth),
                                    Color.White);
        }

        /// <summary>
        /// Maps A to LightGreen, B to Lavender and C to Violet; NotRated and any unlisted value
        /// give Red, the initial value.
        /// </summary>
        private Color GetColorForRating(GameRating rating)
        {
            Color color = Color.Red;

            switch (rating)
            {
                case GameRating.A:
                {
                    color = Color.LightGreen;
                    break;
                }
                case GameRating.B:
                {
                    color = Color.Lavender;
                    break;
                }
                case GameRating.C:
                {
                    color = Color.Violet;
                    break;
                }
                case GameRating.NotRated:
                {
                    color = Color.Red;
                    break;
                }
            }

            return color;
        }
	}
}
