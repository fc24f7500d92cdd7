/*
 * Two front-end menu screens, each built on SpyderScreen. The leaderboard screen lays out a title,
 * a level name, three column headings, a fixed grid of empty rows and a notice label. Each time it
 * is activated it sets its prompt texts for the current input type and blanks the rows. Escape,
 * gamepad B or Back, or the mouse back button all raise GoBackToMapSelect. The graphics-settings
 * message screen moves focus between a quit button and a menu button with left and right input,
 * and raises QuitGameEvent or GoBackEvent. Both screens attach their handlers in RegisterCallbacks
 * and detach the same ones in UnregisterCallbacks.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Shared.GameStateMachine;
using Shared.GUI2D;
using Shared.Input;
using Shared.Utils;

using SpyderSetupInfo;


// This file contains all the spyder screens



namespace SpyderFrontend
{
	/// <summary>
	/// Leaderboards screen: usable from the main menu. Browse leaderboards for different maps.
	/// </summary>
	public class LeaderboardScreen : SpyderScreen
	{
		/// <summary>
		/// Sets the length of the three row label arrays and the bound of both row loops, so it
		/// also sets how far down the grid reaches: 10 rows at 0.05 apart put the last row at 0.213
		/// + 0.5 = 0.713.
		/// </summary>
		public const int NumPlayersPerLeaderboard = 10;

        /// <summary>
        /// Column X positions are shared by each heading and every row label beneath it, so a
        /// column's heading and its entries stay lined up.
        /// </summary>
        public const float LeaderboardPosX = 0.175f;
        public const float LeaderboardPlayerNameX = 0.325f;
        public const float LeaderboardScoreX = 0.65f;

        /// <summary>
        /// Y of the heading row. The constructor adds 0.05 before placing each row, so row 0 sits
        /// at 0.263.
        /// </summary>
        public const float LeaderboardTitlesY = 0.213f;
  

		private GameSetupInfo setupInfo = null;

        /// <summary>
        /// Loaded in LoadResources and drawn in RenderBackground. It stays null if loading throws,
        /// because that exception is caught and only logged.
        /// </summary>
        private Texture2D leaderboardBackground = null;
		

        /// <summary>
        /// The getter gives an empty string while no level is set. The setter looks the level up by
        /// name and then copies the getter's result into the on-screen label, so if the lookup
        /// yields null, the label shows an empty string.
        /// </summary>
        public string LevelName
        {
            get
            {
                if (level == null)
                    return "";
                else
                    return level.Name;
            }
            set
            {
                level = LevelManager.Instance.GetLevel(value);
                levelName.Text = LevelName;
            }
        }

        SpyderSetupInfo.LevelDesc level = null;

        ShadowTextLabel levelName = null;      
        ShadowTextLabel backLabel = null;	
        Button backButton = null;
        ShadowTextLabel upDownLabel = null;
        ShadowTextLabel featureNotAvailableLabel = null;

        /// <summary>
        /// The three arrays are parallel: index x holds the position, name and score labels for one
        /// row.
        /// </summary>
        ShadowTextLabel[] positionLabels = new ShadowTextLabel[ NumPlayersPerLeaderboard ];
        ShadowTextLabel[] playerLabels = new ShadowTextLabel[ NumPlayersPerLeaderboard ];
		ShadowTextLabel[] scoreLabels = new ShadowTextLabel[ NumPlayersPerLeaderboard ];




        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="content"></param>
        /// <param name="graphics"></param>
        /// <param name="spriteBatch"></param>
        /// <param name="inputManager"></param>
        /// <param name="windowRect"></param>
        public LeaderboardScreen( ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
		    InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo,
            BackgroundScene backgroundScene)
            : base( content, graphics, spriteBatch, inputManager, windowRect, "Leaderboards" , backgroundScene)
		{
			this.setupInfo = setupInfo;

            // add the title
            ShadowTextLabel titleLabel = new ShadowTextLabel( this, "Fonts/FrontendBigFont", "Leaderboards",
                Color.White, Color.Black, 2, new Vector2( 0.5f, 0.075f ), GUILocation.Center );
            AddControl( titleLabel );
            levelName = new ShadowTextLabel( this, "Fonts/FrontendBigFont", "Level Name",
                Color.White, Color.Black, 2, new Vector2( 0.5f, 0.15f ), GUILocation.Center );
            AddControl( levelName );

            // back label
            backLabel = new ShadowTextLabel( this, "Fonts/FrontendMediumFont", "Press B to Go Back to Menu",
                Color.White, Color.Black, 2, new Vector2( 0.25f, 0.9f ), GUILocation.Center );

            upDownLabel = new ShadowTextLabel( this, "Fonts/FrontendMediumFont", "Use the Left Thumbstick to Change the Leaderboard",
                Color.White, Color.Black, 2, new Vector2( 0.5f, 0.85f ), GUILocation.Center );

            // The back label and the back button share the position (0.25, 0.9). Activate makes
            // exactly one of them visible, so they never overlap on screen.
            AddControl( backLabel );

            // the mouse presses the back button, shown in place of its label
            backButton = new ShadowTextButton( this, "Fonts/FrontendMediumFont", "Press Here to go Back to Menu", new float[] { 1.0f, 1.25f, 1.1f },
                new Color[] { Color.White, Color.LightBlue, Color.Blue }, new Vector2( 0.25f, 0.9f ), GUILocation.Center );
            AddControl( backButton );

            // create the leaderboard data
            ShadowTextLabel positionLabel = new ShadowTextLabel( this, "Fonts/FrontendMediumFont", "Position",
                Color.White, Color.Black, 2, new Vector2( LeaderboardPosX, LeaderboardTitlesY ) );
            ShadowTextLabel playerLabel = new ShadowTextLabel( this, "Fonts/FrontendMediumFont", "Player Name",
                Color.White, Color.Black, 2, new Vector2( LeaderboardPlayerNameX, LeaderboardTitlesY ) );
            ShadowTextLabel scoreLabel = new ShadowTextLabel( this, "Fonts/FrontendMediumFont", "Score",
                Color.White, Color.Black, 2, new Vector2( LeaderboardScoreX, LeaderboardTitlesY ) );

            AddControl( positionLabel );
            AddControl( playerLabel );
            AddControl( scoreLabel );

            // add the rows
            float y = LeaderboardTitlesY;
            for ( int x = 0; x < NumPlayersPerLeaderboard; ++x )
            {
                // The step happens before the labels are created, so the first row sits one step
                // below the headings instead of on top of them.
                y += 0.05f;
                positionLabels[ x ] = new ShadowTextLabel( this, "Fonts/FrontendMediumFont", "",
                    Color.White, Color.Black, 2, new Vector2( LeaderboardPosX, y ) );
                playerLabels[ x ] = new ShadowTextLabel( this, "Fonts/FrontendMediumFont", "",
                    Color.White, Color.Black, 2, new Vector2( LeaderboardPlayerNameX, y ) );
                scoreLabels[ x ] = new ShadowTextLabel( this, "Fonts/FrontendMediumFont", "",
                    Color.White, Color.Black, 2, new Vector2( LeaderboardScoreX, y ) );

                AddControl( positionLabels[ x ] );
                AddControl( playerLabels[ x ] );
                AddControl( scoreLabels[ x ] );
            }

            // create the informative label (feature not available)
            featureNotAvailableLabel = new ShadowTextLabel( this, "Fonts/FrontendMediumFont", "This feature is only available in the full version",
                Color.LightCoral, Color.Black, 2, new Vector2( 0.5f, 0.485f ), GUILocation.Center );
            // Centred at mid-height over the row area, which FillLeaderboardList leaves blank.
            AddControl( featureNotAvailableLabel );
        }






		/// <summary>
		/// Called when the screen is activated
		/// </summary>
		public override void Activate( InputType inputType )
		{
			// The base activation runs first, and only then are the prompt texts chosen. Any input
			// type other than keyboard or mouse falls through to the gamepad wording.
			base.Activate( inputType );

            // Change the back labels
            if ( inputType == InputType.Keyboard )
            {
                backLabel.Text = "Press Escape to Go Back to Menu";
                upDownLabel.Text = "Use the Keys to Change the Leaderboard";
            }
            else if ( inputType == InputType.Mouse )
            {
                backLabel.Text = "Press Here to go Back to Menu";
                upDownLabel.Text = "???";
            }
            else
            {
                backLabel.Text = "Press B to Go Back to Menu";
                upDownLabel.Text = "Use the Left Thumbstick to Change the Leaderboard";
            }
            // Exactly one back control is shown: the clickable button for mouse input, otherwise
            // the static label with the key or button hint.
            backButton.Visible = inputType == InputType.Mouse;
            backLabel.Visible = !backButton.Visible;

            // The rows are cleared again on every activation, so nothing from an earlier visit
            // stays on screen.
            FillLeaderboardList( );
		}


		/// <summary>
		/// Called when the screen is deactivated
		/// </summary>
		public override void Deactivate( )
		{
			base.Deactivate();
		}





		/// <summary>
		/// Make the callbakcs
		/// </summary>
		protected override void RegisterCallbacks( )
		{
			// for keyboard
            InputManager.KeyReleasedEvent += OnKeyReleased;

			// for the gamepad
			InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            // B and Back share one handler, so either gamepad button leaves the screen.
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            // The handler is an empty override, so gamepad updates reach this screen but change
            // nothing.
            InputManager.GamePadUpdateEvent += OnGamePadUpdateEvent;

            // for the mouse
            backButton.ButtonPressedEvent += OnBackButtonPressed;
		}

		/// <summary>
		/// Unmake the callbacks
		/// </summary>
		protected override void UnregisterCallbacks( )
		{
			// for keyboard
            InputManager.KeyReleasedEvent -= OnKeyReleased;

			// for the gamepad
			InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            // Each += in RegisterCallbacks has a matching -= here. Without it, handlers would pile
            // up across activations and one key press would raise GoBackToMapSelect several times.
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.GamePadUpdateEvent -= OnGamePadUpdateEvent;

            // for the mouse
            backButton.ButtonPressedEvent -= OnBackButtonPressed;
		}



		/// <summary>
		/// Load content
		/// </summary>
		public override void LoadResources()
		{
			base.LoadResources();

			// A failed load is logged rather than rethrown, so the screen still builds without its
			// background image.
			try
			{
				leaderboardBackground = ContentManager.Load<Texture2D>( "Frontend/Leaderboards/LeaderboardBackground" );
			}
			catch ( Exception e )
			{
				Log.WriteLine( "Error loading leaderboards background image:" );
				Log.WriteLine( e.ToString() );
			}
		}





		/// <summary>
		/// Raised by the keyboard, gamepad and mouse back handlers alike, with this screen as the
		/// argument.
		/// </summary>
		public event ScreenEventDelegate GoBackToMapSelect;

		/// <summary>
		/// Draw the background
		/// </summary>
		/// <param name="elapsedInSecs"></param>
		protected override void RenderBackground( float elapsedInSecs )
		{
			base.RenderBackground( elapsedInSecs );

			// Drawn after the base background and stretched to fill the whole window rectangle.
			SpriteBatch.Draw( leaderboardBackground, WindowRect, Color.White );
		}






        /// <summary>
        /// Sets every row's three labels to empty text and fills in no entries.
        /// </summary>
        protected void FillLeaderboardList( )
        {
            // reset text
            for ( int x = 0; x < NumPlayersPerLeaderboard; x++ )
            {
                positionLabels[ x ].Text = "";
                playerLabels[ x ].Text = "";
                scoreLabels[ x ].Text = "";
            }
        }






        /// <summary>
        /// On key released - go back to map select
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnKeyReleased( object sender, KeyEventArgs args )
        {
            // Key releases are ignored unless the screen was activated for keyboard input, and
            // only Escape goes back.
            if ( activeInputType != InputType.Keyboard )
                return;

            if ( args.key == Keys.Escape)
            {
                if ( GoBackToMapSelect != null )
                    GoBackToMapSelect( this );
            }
        }

        /// <summary>
        /// On gamepad event - go back to map select
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
		public void OnGamePadGoBackEvent( object sender, GamePadEventArgs args )
		{
			// The player index is cast to InputType and compared with the active input type. Only
			// a controller whose index maps to the input type that activated the screen can go
			// back.
			if ( activeInputType != ( InputType ) args.playerIndex )
				return;

			if ( GoBackToMapSelect != null )
				GoBackToMapSelect( this );
		}

        /// <summary>
        /// On back button pressed - go back to map select
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnBackButtonPressed( object sender, EventArgs args )
        {
            // Unlike the keyboard and gamepad handlers, this one does no input-type check. Any
            // press of the back button goes back.
            if ( GoBackToMapSelect != null )
                GoBackToMapSelect( this );
        }



		public override void OnGamePadUpdateEvent( object sender, GamePadEventArgs args )
		{
		}
    }


    /// <summary>
    /// Message screen shown when the graphics settings have changed.
    /// </summary>
    public class GraphicsSettingsChangedMsgScreen : SpyderScreen
    {
        /// <summary>
        /// Activate and OnSelectNextControl keep exactly one of these two buttons focused at a
        /// time.
        /// </summary>
        ShadowTextButton quitButton = null;
        ShadowTextButton menuButton = null;

        /// <summary>
        /// Built on the screen's InputManager. It is hooked to and unhooked from input in the two
        /// callback methods.
        /// </summary>
        FocusManagement focusManagement = null;





        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="content"></param>
        /// <param name="graphics"></param>
        /// <param name="spriteBatch"></param>
        /// <param name="inputManager"></param>
        /// <param name="windowRect"></param>
        public GraphicsSettingsChangedMsgScreen( ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
                InputManager inputManager, Rectangle windowRect, BackgroundScene backgroundScene)
            : base( content, graphics, spriteBatch, inputManager, windowRect, "Graphics Settings Changed Message", 
            backgroundScene)
        {
            // add the title
            ShadowTextLabel titleLabel = new ShadowTextLabel( this, "Fonts/FrontendBigFont", "Graphics Settings have changed.",
                Color.White, Color.Black, 2, new Vector2( 0.5f, 0.3f ), GUILocation.Center );
            ShadowTextLabel title2Label = new ShadowTextLabel( this, "Fonts/FrontendBigFont", "You need to restart the game for them to take effect.",
                Color.White, Color.Black, 2, new Vector2( 0.5f, 0.4f ), GUILocation.Center );
           

            // make some buttons using the color pallete
            float[] scalePallete = { 1.0f, 1.5f, 1.25f };
            Color[] colorPallete = { Color.LightGray, Color.LightBlue, Color.Blue };

            quitButton = new ShadowTextButton( this, "Fonts/FrontendBigFont", "Quit Game", scalePallete, colorPallete, new Vector2( 0.25f, 0.6f ), GUILocation.Center );
            menuButton = new ShadowTextButton( this, "Fonts/FrontendBigFont", "Go Back To Menu", scalePallete, colorPallete, new Vector2( 0.75f, 0.6f ), GUILocation.Center );
            quitButton.SetAnimationScale( true, 0.1f, 0.5f );
            menuButton.SetAnimationScale( true, 0.1f, 0.5f );

            // add the controls
            AddControl( titleLabel );
            AddControl( title2Label );
            AddControl( quitButton );
            AddControl( menuButton );

            // create the focus management
            focusManagement = new FocusManagement( InputManager );
        }





		/// <summary>
		/// Load content
		/// </summary>
		public override void LoadResources()
		{
			base.LoadResources();
		}


        /// <summary>
        /// Called when the screen is activated
        /// </summary>
        public override void Activate( InputType inputType )
        {
            base.Activate( inputType );

            // The quit button takes focus on every activation, whichever button had it before.
            quitButton.GainFocus();
            menuButton.LoseFocus();

            // Collects every InputType value from 0 up to Mouse's value inclusive. The 6 is only
            // the list's starting capacity and does not limit how many values are added.
            List<InputType> inputs = new List<InputType>( 6 );
            for ( int x = 0; x <= ( int ) InputType.Mouse; x++ )
            {
                inputs.Add( ( InputType ) x );
            }

            // Both buttons get the same list instance.
            quitButton.ValidInputTypes = inputs;
            menuButton.ValidInputTypes = inputs;
        }

        /// <summary>
        /// Called the the screen is deactivated
        /// </summary>
        public override void Deactivate( )
        {
            base.Deactivate( );
        }





		/// <summary>
		/// Make the callbakcs
		/// </summary>
		protected override void RegisterCallbacks()
		{
            focusManagement.RegisterCallbacks( true );
            // Left and right are both wired to OnSelectNextControl. With two buttons, either
            // direction simply swaps focus.
            focusManagement.UseLeftAndRightControls( true, OnSelectNextControl, OnSelectNextControl );

            // Unlike the leaderboard screen, there is no check on which gamepad sent the event: B
            // or Back from any controller goes back.
            InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;

            quitButton.ButtonPressedEvent += OnQuitEvent;
            menuButton.ButtonPressedEvent += OnGoBackEvent;
		}

		/// <summary>
		/// Unmake the callbacks
		/// </summary>
		protected override void UnregisterCallbacks()
		{
            // The false flag undoes the registration above, handler for handler, so no handler is
            // left attached after the screen is deactivated.
            focusManagement.RegisterCallbacks( false );
            focusManagement.UseLeftAndRightControls( false, OnSelectNextControl, OnSelectNextControl );

            InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;

            quitButton.ButtonPressedEvent -= OnQuitEvent;
            menuButton.ButtonPressedEvent -= OnGoBackEvent;
		}






        /// <summary>
        /// GoBackEvent is raised by the menu button and by gamepad B or Back. QuitGameEvent is
        /// raised only by the quit button.
        /// </summary>
        public event ScreenEventDelegate GoBackEvent;
        public event ScreenEventDelegate QuitGameEvent;






		public override void Update( float elapsedInSecs )
		{
			base.Update( elapsedInSecs );
		}

		public override void Render( float elapsedInSecs, RenderTarget2D finalRenderTarget )
		{
			base.Render( elapsedInSecs, finalRenderTarget );
		}







		/// <summary>
		/// On gamepad event - go back
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		public void OnGamePadGoBackEvent( object sender, GamePadEventArgs args )
		{
			// Both back paths raise the event only when something has subscribed, so an unhandled
			// press does nothing.
			if ( GoBackEvent != null )
				GoBackEvent( this );
		}



		public void OnGoBackEvent( object sender, EventArgs args )
		{
			if ( GoBackEvent != null )
				GoBackEvent( this );
		}


        public void OnQuitEvent( object sender, EventArgs args )
        {
            if ( QuitGameEvent != null )
                QuitGameEvent( this );
        }




        /// <summary>
        /// Focus manager delegate
        /// </summary>
        public void OnSelectNextControl( )
        {
            // If the quit button has focus, focus moves to the menu button. In every other case,
            // including neither having focus, the quit button gets focus and the menu button loses
            // it.
            if ( quitButton.Focus )
            {
                quitButton.LoseFocus();
                menuButton.GainFocus();
            }
            else
            {
                quitButton.GainFocus();
                menuButton.LoseFocus();
            }
        }
    }





}
