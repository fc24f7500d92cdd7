using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Shared.Utils;
using Shared.Input;
using Shared.GUI2D;
using Shared.Graphics;
using Shared.Particles;
using SpyderSetupInfo;
using Shared.GameStateMachine;

namespace SpyderFrontend
{
    /// <summary>
    /// The frontend state, is responsible for rendering the start game screen
    /// it's in charge of rendering all the elements inside the different menus
    /// and to keep control of the different screens pressed by the user, as well as the 
    /// logic controlling each screen.
    /// Lastly it is also in charge of playing the front end music.
    /// </summary>
    public class SpyderFrontendState : SpyderBaseState
    {
        // General states and flags
        private bool active;
        private bool stateFinished;
        private bool contentReady;

        /// <summary>
        /// Whether the game is ready to enter into the next state!
        /// </summary>
        public override bool Active { get { return active; } }

        /// <summary>
        /// Whether the front end state has finished and we are ready to shut down
        /// </summary>
        public override bool StateFinished { get { return stateFinished; } }

        /// <summary>
        /// Wether the content from the frontend state is ready to be used
        /// </summary>
        public override bool ContentReady { get { return contentReady; } }

        //---------------------------------------------------------
        // Background scene and the different screens

        // The background scene
        private BackgroundScene background;

        public BackgroundScene Background
        {
            get { return background; }
        }

        // All game screens
        public enum ScreenTypes : int
        {
            /// <summary>
            /// The numeric values are indices into the screens array and also fix the order in
            /// which screens load their resources.
            /// </summary>
            CompanyLogoScreen = 0,
            InitialScreen = 1,                  // Start game screen (contains the machine guy and "press start button to play")            
            ConfirmQuit = 2,                    // Confirm if the user truly wants to quit
            GoodByeScreen = 3,                  // Bye screen
            MainMenu = 4,                       // Main menu screen (Normal, Time Trial, Coop, etc.)            
            LevelSelect = 5,                    // Level selection screen            
            MapSelect = 6,                      // Map selection screen            
            OptionsScreen = 7,                  // Options screen
            CreditsScreen = 8,                  // Credits screen
            HelpScreen = 9,                     // Help (Instructions) screen
            HelpScreen2 = 10,
            HelpEnemiesScreen = 11,
            LeaderboardScreen = 12,
            GraphicsSettingsChangedMsg = 13,
            /// <summary>
            /// NumScreens must stay last and equal the number of screens, since it sizes the
            /// screens array.
            /// </summary>
            NumScreens = 14
        }
        
        /// <summary>
        /// Indexed by ScreenTypes; null after UnloadContent.
        /// </summary>
        private SpyderScreen[] screens;                 // All the different screens
        private SpyderScreen activeScreen;              // Screen currently active
        public SpyderScreen ActiveScreen
        {
            get { return activeScreen; }
        }

        /// <summary>
        /// This variable has meaning only when the front end state has finished
        /// and the player decided to exit the game and go back to the splash, or if he
        /// decided to start the game.
        /// </summary>
        public bool QuitGame { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SpyderFrontendState(GameSetupInfo setupInfo)
            : base()
        {
            Log.WriteLine("Constructor for the front end state");

            this.setupInfo = setupInfo;
            this.SpriteBatch = new SpriteBatch(this.Graphics);
            this.QuitGame = false;

            Log.WriteLine("Successfully finished the FrontEndState constructor");            
        }

        /// <summary>
        /// Loads the content that the frontend scene is going to need
        /// </summary>
        public override void LoadContent(ILoadingProgressMgr loadingProgressMgr)
        {
            Log.WriteLine("Loading Content for FrontEndState");
            Profiler.Instance.StartProfiling("SpyderFrontendScene.LoadContent", Color.LightBlue);

            // Create the final render target
            Log.WriteLine("Creating final target to render to (independently of resolution)");
            CreateFinalRenderTarget();

            // Outer progress: 0–10% covers the render target, 10–50% the background, 55% marks the
            // screens as constructed, and 60–100% covers loading their resources.
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 10.0f);

            // Create background scene (this also loads the render target)            
            ILoadingProgressMgr bgLoading = NestedLoadingProgressMgr.StartRange(loadingProgressMgr, 10.0f, 50.0f);
            background = new BackgroundScene(
                this.Graphics,
                Content,
                InputManager,
                bgLoading);

            Log.WriteLine("Creating all the screens for the front end state");

            // Screens are laid out in a fixed 1280x720 space, matching the render target size set
            // in Activate, whatever the real resolution.
            Rectangle windowRect = new Rectangle(0, 0, 1280, 720);

            // Create all the screens
            screens = new SpyderScreen[(int)ScreenTypes.NumScreens];
            screens[(int)ScreenTypes.CompanyLogoScreen]  = new CompanyLogoScreen(Content, this.Graphics, SpriteBatch, InputManager, windowRect, background);            
            screens[(int)ScreenTypes.InitialScreen]      = new InitialScreen(Content, this.Graphics, SpriteBatch, InputManager, windowRect, setupInfo, background);                        
            screens[(int)ScreenTypes.ConfirmQuit]        = new ConfirmExitScreen(Content, this.Graphics, SpriteBatch, InputManager, windowRect, background);            
            screens[(int)ScreenTypes.MainMenu]           = new MainMenuScreen(Content, this.Graphics, SpriteBatch, InputManager, windowRect, setupInfo, background);                        
            screens[(int)ScreenTypes.LevelSelect]        = new LevelSelectScreen(Content, this.Graphics, SpriteBatch, InputManager, windowRect, setupInfo, background);            
            screens[(int)ScreenTypes.MapSelect]          = new MapSelectScreen(Content, this.Graphics, SpriteBatch, InputManager, windowRect, setupInfo, background);            
            screens[(int)ScreenTypes.OptionsScreen]      = new OptionsScreen(Content, this.Graphics, SpriteBatch, InputManager, windowRect, setupInfo, background);                        
            screens[(int)ScreenTypes.HelpScreen]         = new HelpScreen(Content, this.Graphics, SpriteBatch, InputManager, windowRect, setupInfo, background);            
            screens[(int)ScreenTypes.HelpScreen2]        = new HelpScreen2(Content, this.Graphics, SpriteBatch, InputManager, windowRect, setupInfo, background);            
            screens[(int)ScreenTypes.HelpEnemiesScreen]  = new HelpEnemiesScreen(Content, this.Graphics, SpriteBatch, InputManager, windowRect, setupInfo, background);                        
            screens[(int)ScreenTypes.LeaderboardScreen]  = new LeaderboardScreen(Content, this.Graphics, SpriteBatch, InputManager, windowRect, setupInfo, background);                                    
            screens[(int)ScreenTypes.CreditsScreen]      = new CreditsScreen(Content, this.Graphics, SpriteBatch, InputManager, windowRect, setupInfo, background);
            screens[(int)ScreenTypes.GoodByeScreen]      = new GoodByeScreen(Content, this.Graphics, SpriteBatch, InputManager, windowRect, background);
            screens[(int)ScreenTypes.GraphicsSettingsChangedMsg] = new GraphicsSettingsChangedMsgScreen(Content, this.Graphics, SpriteBatch, InputManager, windowRect, background);

            // Set the acive screen
            activeScreen = null;

            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 55.0f);

            // Initialize background
            background.LoadContent();

            // Loading all submenus
            // Note: this loading follows sequentially the order
            // of the enum ScreenTypes.
            ILoadingProgressMgr screensProgressMgr = NestedLoadingProgressMgr.StartRange(loadingProgressMgr, 60.0f, 100.0f);
            // Each StartProfiling label must match its EndProfiling label exactly.
            Profiler.Instance.StartProfiling("FrontendScene.Screens.LoadResources", Color.LightBlue);
            Log.WriteLine("Loading Content for the different screens");
            for (int i = 0; i < screens.Length; ++i)
            {
                // Slots left null are skipped but still count toward progress. Every ScreenTypes
                // value below NumScreens is filled above, so this only matters if a slot is later
                // left empty.
                if (screens[i] != null)
                {                    
                    Profiler.Instance.StartProfiling("[" + screens[i].Name + "].LoadResources()", Color.LightBlue);
                    screens[i].LoadResources();
                    Profiler.Instance.EndProfiling("[" + screens[i].Name + "].LoadResources()");
                }

                // Each pass reports its share of the nested 60–100 range, whether or not the slot
                // held a screen. With 14 slots, i = 6 reports 700 / 14 = 50% of that range, which
                // is 80% overall.
                NestedLoadingProgressMgr.ReportPercentage(screensProgressMgr, ((i + 1) * 100.0f) / screens.Length);
            }
            Profiler.Instance.EndProfiling("FrontendScene.Screens.LoadResources");

            Log.WriteLine("Loading Content for the Front End background Scene");

            // Set only after every screen has loaded its resources.
            this.contentReady = true;
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 100.0f);

            Profiler.Instance.EndProfiling("SpyderFrontendScene.LoadContent");
            
            Log.WriteLine("Successfully finished loading content");
        }

        /// <summary>
        /// Unloads everything that was in the content manager
        /// </summary>
        public override void UnloadContent()
        {
            // Unload all the submenus
            screens = null;
            
            // The screens are not deactivated here; Deactivate is expected to have run first.
            activeScreen = null;

            // Unload background scene
            background.UnloadContent();
            // Update and Render use background without a null check, so neither may run after
            // this.
            background = null;

            // Unload setup info
            setupInfo = null; // The setup info will be unloaded in the SpyderScene
            SpriteBatch = null; // The sprite batch will be unloaded in the SpyderScene
        }

        /// <summary>
        /// Change the state into something else
        /// </summary>
        public override void Activate(ILoadingProgressMgr loadingProgressMgr)
        {
            // Set state not finished
            stateFinished = false;

            // Reset progress
            if (loadingProgressMgr != null)
            {
                // Progress markers during activation, running 1, 30, 70 and then 100 percent.
                loadingProgressMgr.FinishPercentage = 1.0f;
            }

            // Play music
            PlayFrontendMusic();

            // These must match the windowRect used to build the screens in LoadContent.
            setupInfo.RenderTargetWidth = 1280;
            setupInfo.RenderTargetHeight = 720;

            // Change screen
            int i = (int)ScreenTypes.CompanyLogoScreen;
            // Any value other than the three handled cases keeps the default, so the state starts
            // on the company logo screen.
            switch (setupInfo.GameFinishedInfo.ScreenAfterGame)
            {
                case ScreenAfterGame.INITIAL_SCREEN: { i = (int)ScreenTypes.InitialScreen; } break;
                case ScreenAfterGame.MAIN_MENU_SCREEN: { i = (int)ScreenTypes.MainMenu; } break;
                case ScreenAfterGame.LEVEL_SELECT: { i = (int)ScreenTypes.LevelSelect; } break;
            }
            // The screen is activated before the callbacks are registered. Any event a screen
            // raises during its own Activate will not reach this state.
            ChangeScreen(screens[i]);

            // Keep on progress
            if (loadingProgressMgr != null)
            {
                loadingProgressMgr.FinishPercentage = 30.0f;
            }

            // Register callbacks            
            RegisterCallbacks(true);

            // Keep on progress
            if (loadingProgressMgr != null)
            {
                loadingProgressMgr.FinishPercentage = 70.0f;
            }            

            // From here the sign-in handlers react; before this they return immediately.
            active = true;

            // Collect garbage
            System.GC.Collect();

            // Keep on progress
            if (loadingProgressMgr != null)
            {
                loadingProgressMgr.FinishPercentage = 100.0f;
            }
        }

        /// <summary>
        /// Stops the active screen, saves the user data and unregisters the callbacks
        /// </summary>
        public override void Deactivate(ILoadingProgressMgr loadingProgressMgr)
        {
            // Stop screen
            ChangeScreen(null);

            // Set state to not active
            active = false;

            // If it actually has user settings we save them, just in case the user has changed them!
            if (User != null)
            {
                User.SaveUserData();
            }
            
            // Unregister callbacks
            RegisterCallbacks(false);
        }

        /// <summary>
        /// Updates the front end state
        /// </summary>
        /// <param name="gameTime">Container of the elapsed time since the last updates</param>        
        public override void Update(GameTime gameTime)
        {
            float elapsedInSecs = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The background keeps animating even when no screen is active, for example after
            // OnStartGame.
            background.Update(elapsedInSecs);

            // Update active screen
            if (activeScreen != null)
            {
                activeScreen.Update(elapsedInSecs);
            }
        }

        /// <summary>
        /// Draws the state
        /// </summary>
        /// <param name="timeElapsedInSecs">Seconds elapsed since between each update of the state</param>
        public override void Render(float timeElapsedInSecs)
        {
            // Set the render target            
            this.Graphics.SetRenderTarget(finalRenderTarget);
            // The background is drawn first and the active screen on top of it in the same target.
            this.Graphics.Clear(Color.Black);

            // Render background scene into render target
            background.Render(timeElapsedInSecs);

            // Render of the buttons
            if (activeScreen != null)
            {
                activeScreen.Render(timeElapsedInSecs, finalRenderTarget);
            }
            
            // Reset render target
            this.Graphics.SetRenderTarget(null);
            PresentFinalRenderTarget();
        }

        /// <summary>
        /// Change to another screen
        /// </summary>        
        private void ChangeScreen(SpyderScreen newScreen)
        {
            // The old screen is always deactivated before the new one activates. Passing the
            // current screen again deactivates and then reactivates it.
            if (activeScreen != null)
            {
                // Deactivate the active screen
                activeScreen.Deactivate();
            }

            activeScreen = newScreen;
            
            if (activeScreen != null)
            {
                // Set the active screen            
                InputType inputType = InputType.CombinedInput;
                // Without a user, input from every device is accepted.
                if (User != null)
                {
                    inputType = User.InputType;
                }
                // Screens receive the input type on every activation, so a change to
                // User.InputType takes effect at the next screen change.
                activeScreen.Activate(inputType);
            }
        }

        /// <summary>
        /// Register either to all the events or unregisterthem
        /// </summary>
        public void RegisterCallbacks(bool register)
        {
            // The way to access the screens
            CompanyLogoScreen companyLogoScreen = (CompanyLogoScreen)screens[(int)ScreenTypes.CompanyLogoScreen];
            // These casts require each slot to hold exactly the type its ScreenTypes index names.
            // They also need screens to be non-null, so this cannot run after UnloadContent.
            InitialScreen initialScreen = (InitialScreen)screens[(int)ScreenTypes.InitialScreen];
            ConfirmExitScreen confirmExitScreen = (ConfirmExitScreen)screens[(int)ScreenTypes.ConfirmQuit];
            GoodByeScreen goodByeScreen = (GoodByeScreen)screens[(int)ScreenTypes.GoodByeScreen];            
            MainMenuScreen mainMenuScreen = (MainMenuScreen)screens[(int)ScreenTypes.MainMenu];
            LevelSelectScreen levelSelectScreen = (LevelSelectScreen)screens[(int)ScreenTypes.LevelSelect];                        
            MapSelectScreen mapSelectScreen = (MapSelectScreen)screens[(int)ScreenTypes.MapSelect];
            OptionsScreen optionsScreen = (OptionsScreen)screens[(int)ScreenTypes.OptionsScreen];
            HelpScreen helpScreen = (HelpScreen)screens[(int)ScreenTypes.HelpScreen];
            HelpScreen2 helpScreen2 = (HelpScreen2)screens[(int)ScreenTypes.HelpScreen2];
            HelpEnemiesScreen helpEnemiesScreen = (HelpEnemiesScreen)screens[(int)ScreenTypes.HelpEnemiesScreen];
            LeaderboardScreen leaderboardScreen = (LeaderboardScreen)screens[(int)ScreenTypes.LeaderboardScreen];
            CreditsScreen creditsScreen = (CreditsScreen)screens[(int)ScreenTypes.CreditsScreen];
            GraphicsSettingsChangedMsgScreen graphicsChangedScreen = (GraphicsSettingsChangedMsgScreen)screens[(int)ScreenTypes.GraphicsSettingsChangedMsg];

            // Each call with true adds one more subscription. Calling it twice without false in
            // between makes every handler fire twice, so it must stay paired with Activate and
            // Deactivate.
            if (register)
            {
                // Company logo
                companyLogoScreen.ScreenFinishedEvent += new ScreenEventDelegate(OnGoToInitialScreen);
                
                // The initial screen where the spider man is standing
                initialScreen.QuitGameEvent += new ScreenEventDelegate(OnQuitGame);
                initialScreen.ScreenFinishedEvent += new ScreenEventDelegate(OnInitialScreenFinished);

                // Confirm quit                
                confirmExitScreen.GoBackEvent += new ScreenEventDelegate(OnGoToInitialScreen);
                confirmExitScreen.QuitGameEvent += new ScreenEventDelegate(OnQuitGameConfirmed);            

                // Good bye screen
                goodByeScreen.ScreenFinishedEvent += new ScreenEventDelegate(OnGoodByeScreenFinished);

                // Main menu: the menu that appears after pressing start
                mainMenuScreen.GoToNormalGameEvent += new ScreenEventDelegate(OnGoToNormalGame);
                mainMenuScreen.GoToTimeTrialEvent += new ScreenEventDelegate(OnGoToTimeTrial);
                mainMenuScreen.GoToCoopGameEvent += new ScreenEventDelegate(OnGoToCoopGame);
                mainMenuScreen.GoToOptionsEvent += new ScreenEventDelegate(OnGoToOptionsScreen);
                mainMenuScreen.GoToHelpEvent += new ScreenEventDelegate(OnGoToHelpScreen);
                mainMenuScreen.GoToCreditsEvent += new ScreenEventDelegate(OnGoToCreditsScreen);
                mainMenuScreen.ExitEvent += new ScreenEventDelegate(OnGoToInitialScreen);

                // Level select
                levelSelectScreen.GoBackToMainMenu += new ScreenEventDelegate(OnGoToMainMenu);
                levelSelectScreen.StartGame += new ScreenEventDelegate(OnGoToMapSelect);

                // Map Select
                mapSelectScreen.GoBackToLevelSelect += new ScreenEventDelegate(OnGoBackToLevelSelect);
                mapSelectScreen.GoToLeaderboards += new ScreenEventDelegate(OnGoToLeaderboards);
                mapSelectScreen.StartGame += new ScreenEventDelegate(OnStartGame);                

                // Options screen
                optionsScreen.GoBackToMainMenu += new ScreenEventDelegate(OnGoToMainMenu);
                optionsScreen.GoToGraphicsChangedMessage += new ScreenEventDelegate(OnGoToGraphicsChangedMessage);

                // Graphics Changed Message
                graphicsChangedScreen.QuitGameEvent += new ScreenEventDelegate(OnQuitGameConfirmed);
                graphicsChangedScreen.GoBackEvent += new ScreenEventDelegate(OnGoToMainMenu);

                // Help screen
                helpScreen.GoBackToMainMenu += new ScreenEventDelegate(OnGoToMainMenu);
                helpScreen.GoToNextHelpScreen += new ScreenEventDelegate(OnGoToHelpScreen2);
                helpScreen2.GoBackToMainMenu += new ScreenEventDelegate(OnGoToMainMenu);
                helpScreen2.GoToNextHelpScreen += new ScreenEventDelegate(OnGoToHelpScreenEnemies);
                helpEnemiesScreen.GoBackToMainMenu += new ScreenEventDelegate(OnGoToMainMenu);

                // Leaderboard screen
                leaderboardScreen.GoBackToMapSelect += new ScreenEventDelegate(OnGoToMapSelect);

                // Credits screen
                creditsScreen.GoBackToMainMenu += new ScreenEventDelegate(OnGoToMainMenu);

                // Sign in and sign out of the gamers
                SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(OnSignedIn);
                SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(OnSignedOut);
            }
            else
            {
                // Removal with a new delegate works because C# matches delegates by target and
                // method. The list here must mirror the registrations above, or handlers stay
                // attached after Deactivate.
                companyLogoScreen.ScreenFinishedEvent -= new ScreenEventDelegate(OnGoToInitialScreen);
                
                initialScreen.QuitGameEvent -= new ScreenEventDelegate(OnQuitGame);
                initialScreen.ScreenFinishedEvent -= new ScreenEventDelegate(OnInitialScreenFinished);                
                
                confirmExitScreen.GoBackEvent -= new ScreenEventDelegate(OnGoToInitialScreen);
                confirmExitScreen.QuitGameEvent -= new ScreenEventDelegate(OnQuitGameConfirmed);                
                
                goodByeScreen.ScreenFinishedEvent -= new ScreenEventDelegate(OnGoodByeScreenFinished);

                mainMenuScreen.GoToNormalGameEvent -= new ScreenEventDelegate(OnGoToNormalGame);
                mainMenuScreen.GoToTimeTrialEvent -= new ScreenEventDelegate(OnGoToTimeTrial);
                mainMenuScreen.GoToCoopGameEvent -= new ScreenEventDelegate(OnGoToCoopGame);
                mainMenuScreen.GoToOptionsEvent -= new ScreenEventDelegate(OnGoToOptionsScreen);
                mainMenuScreen.GoToHelpEvent -= new ScreenEventDelegate(OnGoToHelpScreen);
                mainMenuScreen.GoToCreditsEvent -= new ScreenEventDelegate(OnGoToCreditsScreen);
                mainMenuScreen.ExitEvent -= new ScreenEventDelegate(OnGoToInitialScreen);

                levelSelectScreen.GoBackToMainMenu -= new ScreenEventDelegate(OnGoToMainMenu);
                levelSelectScreen.StartGame -= new ScreenEventDelegate(OnGoToMapSelect);

                mapSelectScreen.GoBackToLevelSelect -= new ScreenEventDelegate(OnGoBackToLevelSelect);
                mapSelectScreen.GoToLeaderboards -= new ScreenEventDelegate(OnGoToLeaderboards);
                mapSelectScreen.StartGame -= new ScreenEventDelegate(OnStartGame);
                
                optionsScreen.GoBackToMainMenu -= new ScreenEventDelegate(OnGoToMainMenu);
                optionsScreen.GoToGraphicsChangedMessage -= new ScreenEventDelegate(OnGoToGraphicsChangedMessage);

                graphicsChangedScreen.QuitGameEvent -= new ScreenEventDelegate(OnQuitGameConfirmed);
                graphicsChangedScreen.GoBackEvent -= new ScreenEventDelegate(OnGoToMainMenu);

                helpScreen.GoBackToMainMenu -= new ScreenEventDelegate(OnGoToMainMenu);
                helpScreen.GoToNextHelpScreen -= new ScreenEventDelegate(OnGoToHelpScreen2);
                helpScreen2.GoBackToMainMenu -= new ScreenEventDelegate(OnGoToMainMenu);
                helpScreen2.GoToNextHelpScreen -= new ScreenEventDelegate(OnGoToHelpScreenEnemies);
                helpEnemiesScreen.GoBackToMainMenu -= new ScreenEventDelegate(OnGoToMainMenu);

                leaderboardScreen.GoBackToMapSelect -= new ScreenEventDelegate(OnGoToMapSelect);

                creditsScreen.GoBackToMainMenu -= new ScreenEventDelegate(OnGoToMainMenu);

                // SignedInGamer events are static and keep this state referenced until they are
                // removed here.
                SignedInGamer.SignedIn -= new EventHandler<SignedInEventArgs>(OnSignedIn);
                SignedInGamer.SignedOut -= new EventHandler<SignedOutEventArgs>(OnSignedOut);
            }
            
        }

        /// <summary>
        /// Plays the front end music with the volume chosen by the user
        /// </summary>
        private void PlayFrontendMusic()
        {
            if ((User != null) && (User.Options != null))
            {
                // MusicVolume is a 0–100 value; for example, 75 becomes a volume of 0.75.
                MusicSelector.Instance.Volume = User.Options.MusicVolume / 100.0f;
            }
            else
            {
                // With no user or no options, the volume defaults to half.
                MusicSelector.Instance.Volume = 0.5f;
            }

            // The volume is set first so the music starts at the chosen level.
            MusicSelector.Instance.PlayFrontendMusic();
        }        

        //-------------------------------------------------------------
        // Events called after receiving signed in and signed out events
        // from the system

        /// <summary>
        /// If the user who's signed in is the same user as the one the game
        /// is currently using, we just go back to the menu (initial screen)
        /// </summary>
        public void OnSignedIn(object sender, SignedInEventArgs args)
        {

            // Sign-in changes are ignored while inactive and on screens that already precede or
            // end the menus, so those screens are never restarted by this handler.
            if (!active || activeScreen == screens[(int)ScreenTypes.InitialScreen] 
                || activeScreen == screens[(int)ScreenTypes.GoodByeScreen] 
                || activeScreen == screens[(int)ScreenTypes.CompanyLogoScreen])
            {
                return;
            }

            // Check if the user who signed in is the same as the one we are using in the game
            if ((int)args.Gamer.PlayerIndex == (int)User.InputType)
            {
                ChangeScreen(screens[(int)ScreenTypes.InitialScreen]);
            }
        }

        /// <summary>
        /// If the user who's signed out is the same user as the one the game
        /// is currently using, we go back to the menu (initial screen)
        /// </summary>
        public void OnSignedOut(object sender, SignedOutEventArgs args)
        {
            // Same screen filter as OnSignedIn, for the same reason.
            if (!active || activeScreen == screens[(int)ScreenTypes.InitialScreen]
                || activeScreen == screens[(int)ScreenTypes.GoodByeScreen]
                || activeScreen == screens[(int)ScreenTypes.CompanyLogoScreen])
            {
                return;
            }
            
            // Check if the user who signed out is the same as the one we are using in the game
            if ((int)args.Gamer.PlayerIndex == (int)User.InputType)
            {
                ChangeScreen(screens[(int)ScreenTypes.InitialScreen]);
            }
        }

        /// <summary>
        /// Callback triggered when the user goes back to the initial screen.
        /// Changes the current screen to the InitialScreen.
        /// </summary>
        public void OnGoToInitialScreen(SpyderScreen sender)
        {
            // Also used by the logo screen's finish event, the confirm screen's back event and the
            // main menu's exit event.
            ChangeScreen(screens[(int)ScreenTypes.InitialScreen]);
        }

        /// <summary>
        /// Callback if the user wants to quit the game. It goes back to the screen
        /// asking whether the user wants to quit the game.
        /// </summary>
        public void OnQuitGame(SpyderScreen sender)
        {
            // Quitting from the initial screen always goes through confirmation first.
            ChangeScreen(screens[(int)ScreenTypes.ConfirmQuit]);
        }

        /// <summary>
        /// Callback if the initial screen finished, i.e., if the users pressed the start
        /// button and we're done with the  waiting. We go to the Main menu, where the
        /// user can select different options.
        /// </summary>
        public void OnInitialScreenFinished(SpyderScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.MainMenu]);
        }

        /// <summary>
        /// Callback if the user already confirmed that he wants to quit the game,
        /// then the good bye screen is shown before the game quits.
        /// </summary>
        public void OnQuitGameConfirmed(SpyderScreen sender)
        {
            // Also used by the graphics-changed message to quit, so both paths end on the goodbye
            // screen.
            ChangeScreen(screens[(int)ScreenTypes.GoodByeScreen]);
        }

        /// <summary>
        /// Callback if the player finished the good bye screen, then
        /// the state has finished and we are ready to get out of here.
        /// </summary>
        public void OnGoodByeScreenFinished(SpyderScreen sender)
        {
            // QuitGame is true here so the owner can tell leaving the game apart from starting
            // one, since both set stateFinished.
            this.QuitGame = true;
            this.stateFinished = true;
        }
        /// <summary>
        /// Callback if the user selected to have a normal game. He goes
        /// to the next screen we need to select the level.
        /// </summary>
        public void OnGoToNormalGame(SpyderScreen sender)
        {
            // The game type is set before the screen change so it is already in place when the
            // level select screen activates.
            setupInfo.GameType = GameType.Adventure;
            ChangeScreen(screens[(int)ScreenTypes.LevelSelect]);
        }

        /// <summary>
        /// Callback if the user wants to play the time trial mode
        /// </summary>
        public void OnGoToTimeTrial(SpyderScreen sender)
        {
            // Same order as OnGoToNormalGame: the type is set before the screen changes.
            setupInfo.GameType = GameType.TimeTrial;
            ChangeScreen(screens[(int)ScreenTypes.LevelSelect]);
        }

        /// <summary>
        /// Callback if the user selected to have a coop game. He goes
        /// to the next screen where we need to select the level.
        /// </summary>
        public void OnGoToCoopGame(SpyderScreen sender)
        {
            // Same order as OnGoToNormalGame: the type is set before the screen changes.
            setupInfo.GameType = GameType.Coop;
            ChangeScreen(screens[(int)ScreenTypes.LevelSelect]);
        }

        /// <summary>
        /// Callback when the user wants to go to the options screen
        /// </summary>
        public void OnGoToOptionsScreen(SpyderScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.OptionsScreen]);
        }

        /// <summary>
        /// Callback when the user wants to go to the help screen
        /// </summary>
        public void OnGoToHelpScreen(SpyderScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.HelpScreen]);
        }

        public void OnGoToHelpScreen2(SpyderScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.HelpScreen2]);
        }

        public void OnGoToHelpScreenEnemies(SpyderScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.HelpEnemiesScreen]);
        }

        /// <summary>
        /// Callback when the user wants to go to the credits screen
        /// </summary>
        public void OnGoToCreditsScreen(SpyderScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.CreditsScreen]);
        }

        /// <summary>
        /// Callback when the user wants to go back from anyplace
        /// to the main menu.
        /// </summary>
        public void OnGoToMainMenu(SpyderScreen sender)
        {
            // Shared by every screen whose back action leads to the main menu, including the
            // graphics-changed message.
            ChangeScreen(screens[(int)ScreenTypes.MainMenu]);
        }

        /// <summary>
        /// Callback when the user wants to go back to go back to the level
        /// select from the map select
        /// </summary>
        public void OnGoBackToLevelSelect(SpyderScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.LevelSelect]);
        }

        
        /// <summary>
        /// User wants to go to the map selct per the type of game
        /// the player selected
        /// </summary>
        public void OnGoToMapSelect(SpyderScreen sender)
        {            
            // Also reached from the leaderboard screen's back event, which returns to map select
            // without changing the level.
            ChangeScreen(screens[(int)ScreenTypes.MapSelect]);
        }

        /// <summary>
        /// User wants to go to the Leaderboard screens
        /// </summary>        
        public void OnGoToLeaderboards(SpyderScreen sender)
        {
            // Unless IsSteamRunning returns 1, the request is ignored and the map select screen
            // stays active.
            if (SpyderSteamAPI.SteamAPI.IsSteamRunning() == 1)
            {
                LeaderboardScreen leaderboards = (LeaderboardScreen)screens[(int)ScreenTypes.LeaderboardScreen];
                // The level name is set before the change so it is in place when the leaderboard
                // screen activates.
                leaderboards.LevelName = setupInfo.LevelName;
                ChangeScreen(leaderboards);
            }
            
        }

        /// <summary>
        /// User wants to start the game, so we just went to the menu --> Exit this
        /// screen
        /// </summary>
        public void OnStartGame(SpyderScreen sender)
        {
            // Deactivates the map select screen before the state reports finished.
            ChangeScreen(null);
            // False tells the owner to start the game rather than quit.
            QuitGame = false;
            stateFinished = true;
        }

        /// <summary>
        /// User wants to select to see a graphics settings changed message
        /// </summary>        
        public void OnGoToGraphicsChangedMessage(SpyderScreen sender)
        {
            ChangeScreen(screens[(int)ScreenTypes.GraphicsSettingsChangedMsg]);
        }
    }
}
