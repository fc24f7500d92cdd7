/*
 * Plays one level of the pond game as a state of the state machine. LoadContent places the pond on
 * the render target and loads fonts, power-up images and the ripple settings. Activate builds a
 * new Game for the level in setupInfo and hooks input, and Deactivate unhooks it. Update steps the
 * LightFish on a timer from held keys or pad, advances the game and ages ripples. Render draws
 * cells, ripples, power-up, enemies, player and the in-game text. Released keys end the state
 * through Finish.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Graphics;
using Logic;
using Shared.GameStateMachine;
using Shared.Graphics;
using Shared.GUI2D;
using Shared.Input;
using Shared.Particles;
using SpyderSetupInfo;

namespace SyrovioGame
{
    /// <summary>
    /// The state that plays a level: it builds the game for the chosen level, moves the LightFish
    /// as the player asks and draws the pond. It finishes to restart, to go to the next level or
    /// to return to the menu.
    /// </summary>
    public class SyrovioGameState : SpyderBaseState
    {
        /// <summary>
        /// Seconds between steps while a direction stays held; at 60 frames a second the fish steps
        /// every fifth frame, about 12 times a second.
        /// </summary>
        public const float MoveInterval = 0.08f;
        public const int CellSize = 24;

        /// <summary>
        /// Indexed by an enemy's Type cast to int, so it needs an entry for every such value that
        /// occurs.
        /// </summary>
        private static readonly Color[] EnemyColors = { Color.OrangeRed, Color.HotPink, Color.MediumPurple, Color.LimeGreen };
        /// <summary>
        /// Indexed by the game's PowerUpType cast to int, so the order follows that type's values.
        /// </summary>
        private static readonly string[] PowerUpImages = { "Frontend/Labels/PowerUpScoreMultiplier",
            "Frontend/Labels/PowerUpShield", "Frontend/Labels/PowerUpSlowDownTime",
            "Frontend/Labels/PowerUpExtraTime", "Frontend/Labels/PowerUpExtraLife" };

        private bool active;
        private bool stateFinished;
        private bool contentReady;

        private Game game;
        private SpriteFont bigFont;
        private SpriteFont mediumFont;
        private Texture2D[] powerUpTextures;
        private float moveTimer;
        private Point pondOrigin;

        private PondDesc pondDesc;
        /// <summary>
        /// rippleCells[i] and rippleAges[i] belong to the same ripple; LoadContent sizes both from
        /// the pond desc.
        /// </summary>
        private Random rippleRandom = new Random();
        private Point[] rippleCells;
        private float[] rippleAges;

        #region Properties
        public override bool Active { get { return active; } }
        public override bool StateFinished { get { return stateFinished; } }
        public override bool ContentReady { get { return contentReady; } }

        /// <summary>
        /// The player wants to play the level again
        /// </summary>
        public bool WantToRestart { get; private set; }

        /// <summary>
        /// The player wants to play the next level
        /// </summary>
        public bool GoToNextLevel { get; private set; }

        public Game Game
        {
            get { return game; }
        }
        #endregion

        public SyrovioGameState(GameSetupInfo setupInfo)
        {
            this.setupInfo = setupInfo;
            this.SpriteBatch = setupInfo.Drawer;
        }

        #region IGameState
        public override void LoadContent(ILoadingProgressMgr loadingProgressMgr)
        {
            CreateFinalRenderTarget();
            // The pond is centred horizontally with 8 pixels left below it: for a 1280-wide target
            // and 40 columns of 24, X = (1280 - 960) / 2 = 160.
            pondOrigin = new Point((setupInfo.RenderTargetWidth - Game.Columns * CellSize) / 2,
                                   setupInfo.RenderTargetHeight - Game.Rows * CellSize - 8);

            bigFont = Content.Load<SpriteFont>("Fonts/FrontendBigFont");
            mediumFont = Content.Load<SpriteFont>("Fonts/FrontendMediumFont");
            powerUpTextures = new Texture2D[PowerUpImages.Length];
            for (int i = 0; i < PowerUpImages.Length; ++i)
                powerUpTextures[i] = Content.Load<Texture2D>(PowerUpImages[i]);

            // The cast requires the desc registered as "Pond" to be a PondDesc; each ripple it
            // asks for gets one slot in both arrays.
            pondDesc = (PondDesc)ParticleSystemDescManager.Instance.GetDesc("Pond");
            rippleCells = new Point[pondDesc.NumRipples];
            rippleAges = new float[pondDesc.NumRipples];

            contentReady = true;
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 100.0f);
        }

        public override void UnloadContent()
        {
            game = null;
            contentReady = false;
        }

        /// <summary>
        /// Builds the game for the chosen level
        /// </summary>
        public override void Activate(ILoadingProgressMgr loadingProgressMgr)
        {
            stateFinished = false;
            WantToRestart = false;
            GoToNextLevel = false;

            LevelDesc level = setupInfo.Level;
            // A new Game is built on every activation, so playing again starts the level afresh.
            game = new Game(level, setupInfo.GameType, User, User.Options.Difficulty,
                LevelManager.Instance.GameLevels.IndexOf(level));
            setupInfo.GameFinishedInfo.ScreenAfterGame = ScreenAfterGame.LEVEL_SELECT;
            moveTimer = 0.0f;
            // Ages start spread over one life so ripples do not all restart together: 4 ripples of
            // 2 seconds start at 0, 0.5, 1 and 1.5.
            for (int i = 0; i < rippleAges.Length; ++i)
                rippleAges[i] = pondDesc.RippleLifeInSecs * i / rippleAges.Length;

            // Handlers are hooked only while active, so key releases in other states never reach
            // this one.
            RegisterCallbacks(true);
            active = true;
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 100.0f);
        }

        public override void Deactivate(ILoadingProgressMgr loadingProgressMgr)
        {
            RegisterCallbacks(false);
            active = false;
        }

        /// <summary>
        /// Moves the LightFish a cell at a time while a direction is held, and runs the game
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float elapsedInSecs = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Point direction;
            bool drawing;
            ReadHeldInput(out direction, out drawing);

            // With no direction held the timer is zeroed, so the next press moves at once; a held
            // direction steps, then waits MoveInterval.
            moveTimer -= elapsedInSecs;
            if (direction == Point.Zero)
            {
                moveTimer = 0.0f;
            }
            else if (moveTimer <= 0.0f)
            {
                game.MovePlayer(direction.X, direction.Y, drawing);
                moveTimer = MoveInterval;
            }

            game.Update(elapsedInSecs);
            UpdateRipples(elapsedInSecs);
        }

        public override void Render(float elapsedTimeInSecs)
        {
            Graphics.SetRenderTarget(finalRenderTarget);
            Graphics.Clear(Color.Black);
            SpriteBatch.Begin();

            // Each cell's type, cast to int, picks its tile in the shared mega texture.
            for (int x = 0; x < Game.Columns; ++x)
            {
                for (int y = 0; y < Game.Rows; ++y)
                {
                    SpriteBatch.Draw(SharedMegaTextures.MegaTexture, CellRect(new Point(x, y), CellSize),
                        SharedMegaTextures.GetTileRect((int)game.GetCell(x, y)), Color.White);
                }
            }

            // At low detail ripples are not drawn, though Update still ages them.
            if (GraphicsSettings.GraphicsDetailLevel != GraphicsDetail.Low)
                RenderRipples();

            if (game.HasPowerUp)
                SpriteBatch.Draw(powerUpTextures[(int)game.PowerUpType], CellRect(game.PowerUpCell, CellSize), Color.White);

            for (int i = 0; i < game.EnemiesManager.NumEnemies; ++i)
            {
                BaseEnemy enemy = game.EnemiesManager.GetEnemy(i);
                // Enemy positions are in cells and may be fractional; the square is centred on the
                // scaled point, so an enemy at X = 3.5 covers cell 3 exactly.
                Point center = new Point(pondOrigin.X + (int)(enemy.Position.X * CellSize),
                                         pondOrigin.Y + (int)(enemy.Position.Y * CellSize));
                SpriteBatch.Draw(PlainColorTexture.PlainTexture,
                    new Rectangle(center.X - CellSize / 2, center.Y - CellSize / 2, CellSize, CellSize),
                    EnemyColors[(int)enemy.Type]);
            }

            Player player = game.PlayerManager.GetPlayer(0);
            // While invulnerable the player flashes: InvulnerableTime * 8 changes parity every
            // eighth of a second, so 1.3 gives 10 (white) and 1.2 gives 9 (cyan).
            bool blink = player.InvulnerableTime > 0.0f && (int)(player.InvulnerableTime * 8) % 2 == 0;
            // The player's square is 6 pixels larger than a cell, so CellRect's offset of -3 lets
            // it overhang each side by 3.
            SpriteBatch.Draw(PlainColorTexture.PlainTexture, CellRect(player.Position, CellSize + 6),
                blink ? Color.White : Color.Cyan);

            game.InGameUI.Render(SpriteBatch, bigFont, mediumFont, finalRenderTarget.Bounds);
            SpriteBatch.End();

            Graphics.SetRenderTarget(null);
            PresentFinalRenderTarget();
        }
        #endregion

        #region Input
        /// <summary>
        /// Removal uses new delegates for the same methods, which works because delegates compare
        /// equal by target and method.
        /// </summary>
        private void RegisterCallbacks(bool register)
        {
            if (register)
            {
                InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);
                InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent(OnAButtonReleased);
                InputManager.XGamePadButtonReleasedEvent += new OnGamePadEvent(OnXButtonReleased);
                InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnBButtonReleased);
            }
            else
            {
                InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);
                InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent(OnAButtonReleased);
                InputManager.XGamePadButtonReleasedEvent -= new OnGamePadEvent(OnXButtonReleased);
                InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnBButtonReleased);
            }
        }

        /// <summary>
        /// Esc returns to the menu; after a win Enter plays the next level; after the end R
        /// (or Enter after a loss) plays the level again.
        /// </summary>
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // After the first choice, later releases are ignored so that choice stands.
            if (stateFinished)
                return;

            // Escape always leaves; Enter after a win is taken by the next-level branch first, so
            // Enter replays only after a loss.
            if (args.key == Keys.Escape)
                Finish(false, false);
            else if (game.Won && args.key == Keys.Enter)
                Finish(false, true);
            else if (game.Finished && (args.key == Keys.R || args.key == Keys.Enter))
                Finish(true, false);
        }

        /// <summary>
        /// Pad buttons reuse the key handler: A acts as Enter, X as R and B as Escape.
        /// </summary>
        public void OnAButtonReleased(object sender, GamePadEventArgs args)
        {
            OnKeyReleased(sender, new KeyEventArgs(Keys.Enter));
        }

        public void OnXButtonReleased(object sender, GamePadEventArgs args)
        {
            OnKeyReleased(sender, new KeyEventArgs(Keys.R));
        }

        public void OnBButtonReleased(object sender, GamePadEventArgs args)
        {
            OnKeyReleased(sender, new KeyEventArgs(Keys.Escape));
        }

        /// <summary>
        /// The direction held on the arrow keys or the player's pad, and whether Ctrl or A is held
        /// </summary>
        private void ReadHeldInput(out Point direction, out bool drawing)
        {
            direction = Point.Zero;
            drawing = InputManager.IsKeyDown(Keys.LeftControl) || InputManager.IsKeyDown(Keys.RightControl);

            // Only one arrow counts, tried as Up, Down, Left, Right, so two held arrows give the
            // first in that order.
            if (InputManager.IsKeyDown(Keys.Up))
                direction = new Point(0, -1);
            else if (InputManager.IsKeyDown(Keys.Down))
                direction = new Point(0, 1);
            else if (InputManager.IsKeyDown(Keys.Left))
                direction = new Point(-1, 0);
            else if (InputManager.IsKeyDown(Keys.Right))
                direction = new Point(1, 0);

            InputType inputType = setupInfo.PlayerSetupInfo.InputType;
            // The pad is read only when no arrow is held and the input type is at most GamePad4,
            // which is then cast straight to a PlayerIndex.
            if (direction != Point.Zero || inputType > InputType.GamePad4)
                return;

            GamePadState pad = InputManager.GetGamePadState((PlayerIndex)inputType);
            Point padDirection = FocusManagement.GetDirection(pad);
            drawing |= pad.IsButtonDown(Buttons.A);
            // A diagonal from the pad keeps only its vertical part, so the fish moves along one
            // axis.
            direction = padDirection.Y != 0 ? new Point(0, padDirection.Y) : padDirection;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Escape passes false for both choices, which leaves the state to return to the menu.
        /// </summary>
        private void Finish(bool restart, bool nextLevel)
        {
            WantToRestart = restart;
            GoToNextLevel = nextLevel;
            stateFinished = true;
        }

        /// <summary>
        /// The square of that size centred on a cell of the pond
        /// </summary>
        private Rectangle CellRect(Point cell, int size)
        {
            // (CellSize - size) / 2 centres a square of another size on the cell: a size of 12 is
            // inset by 6 on each side.
            return new Rectangle(pondOrigin.X + cell.X * CellSize + (CellSize - size) / 2,
                                 pondOrigin.Y + cell.Y * CellSize + (CellSize - size) / 2, size, size);
        }

        /// <summary>
        /// Ages the pond's ripples; an old one starts again on a random cell of open water
        /// </summary>
        private void UpdateRipples(float elapsedInSecs)
        {
            for (int i = 0; i < rippleAges.Length; ++i)
            {
                rippleAges[i] += elapsedInSecs;
                if (rippleAges[i] < pondDesc.RippleLifeInSecs)
                    continue;

                rippleAges[i] = 0.0f;
                // The new cell may be anywhere in the pond, land included; RenderRipples skips any
                // not on water.
                rippleCells[i] = new Point(rippleRandom.Next(Game.Columns), rippleRandom.Next(Game.Rows));
            }
        }

        private void RenderRipples()
        {
            for (int i = 0; i < rippleAges.Length; ++i)
            {
                if (game.GetCell(rippleCells[i].X, rippleCells[i].Y) != CellType.Water)
                    continue;

                // life runs from 0 to below 1: the square grows towards RippleSize while alpha
                // falls from 0.4, so at half life a size 16 ripple is 8 pixels at 0.2.
                float life = rippleAges[i] / pondDesc.RippleLifeInSecs;
                SpriteBatch.Draw(PlainColorTexture.PlainTexture, CellRect(rippleCells[i], (int)(pondDesc.RippleSize * life)),
                    Color.White * (0.4f * (1.0f - life)));
            }
        }
        #endregion
    }
}
