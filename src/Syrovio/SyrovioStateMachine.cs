using System;
using System.Linq;

using SpyderSetupInfo;
using Syrovio.Achievements;

using SpyderFrontend;
using SyrovioGame;
using Shared.GameStateMachine;
using Shared.Particles;
using Shared.Input;
using Shared.Graphics;
using SpyderSteamAPI;

using SetupInfo = SpyderSetupInfo;
using Graphics;
using Logic;





using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Syrovio
{
    /// <summary>
    /// Represents the game state machine for this game.
    /// It encapsulates a loading screen that is used with all game states.
    /// </summary>
    public class SyrovioStateMachine : GameStateMachine
    {
        /// <summary>
        /// Each load or state change replaces the worker with a new BackgroundWorker; its completed
        /// handler removes both of its handlers again.
        /// </summary>
        Syrovio game;

        SetupInfo.GameSetupInfo gameSetupInfo;

        System.ComponentModel.BackgroundWorker worker;
        /// <summary>
        /// While true, Update and Render drive only the loading screen, so no state is updated or
        /// drawn while a worker is loading or activating it.
        /// </summary>
        bool loading;
        LoadingScreen loadingScreen;
        SyrovioGameState gameState;
        SpyderFrontendState menuState;
        ILoadingProgressMgr loadingProgressMgr;

        public GameSetupInfo GameSetupInfo
        {
            get { return gameSetupInfo;}
        }

        public bool Loading
        {
            get { return loading; }
        }

        public SyrovioStateMachine(Syrovio game)
        {
            this.game = game;
        }

        public override void LoadContent(ILoadingProgressMgr progressMgr)
        {
            // Must come first: both state constructors below take this setup info.
            gameSetupInfo = CreateGameSetupInfo();

            gameState = new SyrovioGameState(gameSetupInfo);
            menuState = new SpyderFrontendState(gameSetupInfo);

            // LoadStatesResources gives states[0] the 40–45 progress range and states[1] the
            // 45–100 range, so the order of these two calls decides which state gets which range.
            AddState(gameState);
            AddState(menuState);

            // Sized from the back buffer, not from the fixed 1280x720 render target set in
            // CreateGameSetupInfo.
            Rectangle windowRect = new Rectangle(0, 0,
                                        game.GraphicsDevice.PresentationParameters.BackBufferWidth,
                                        game.GraphicsDevice.PresentationParameters.BackBufferHeight);

            loadingProgressMgr = new NestedLoadingProgressMgr();

            // Create loading screen
            loadingScreen = new LoadingScreen(gameSetupInfo,
                                               new SpriteBatch(gameSetupInfo.Graphics), windowRect, loadingProgressMgr);
            

            //the loading screen must always load synchronously from the beginning
            loadingScreen.LoadResources();
            // Set before the worker starts, so the first frames touch only the loading screen,
            // whose resources are already loaded.
            loading = true;
            loadingScreen.Activate(InputType.GamePad);

            // Load all resources in a separate thread...
            worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(LoadStatesResources);
            worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(FinishedLoadingStatesResources);
            // When this worker completes, FinishedLoadingStatesResources activates the menu
            // through ChangeState.
            worker.RunWorkerAsync();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Pumped every frame, during loading as well.
            SteamAPI.RunCallbacks();

            //if we are loading, just update the loading screen
            if (!loading)
            {
                base.Update(gameTime);
                // Runs only after a state has finished activating; it reads activeState, so there
                // must be one.
                CheckActiveStateFinished();
            }
            else
            {
                loadingScreen.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }


        public override void Render(float elapsedTimeInSecs)
        {
            //if we are loading, just draw the loading screen
            if (!loading)
            {
                base.Render(elapsedTimeInSecs);
            }
            else
            {
                loadingScreen.Render(elapsedTimeInSecs);
            }
        }

        /// <summary>
        /// Checks the active state to deteremine if it needs to transition to another state.
        /// </summary>
        protected virtual void CheckActiveStateFinished()
        {
            // The menu ends in the game or in quitting. The game ends in a restart, the next level
            // or the menu, tried in that order, so WantToRestart wins over GoToNextLevel.
            if (activeState.StateFinished)
            {
                //if the active state is the menu, only the game state should be able to terminate it
                if (activeState == menuState)
                {
                    if (!menuState.QuitGame)
                        ChangeState(gameState, loadingProgressMgr);
                    else
                        game.Quit();
                }
                else
                {
                    if (gameState.WantToRestart)
                        RestartCurrentState();
                    else if (gameState.GoToNextLevel)
                        GoToNextLevel();
                    else
                        ChangeState(menuState, loadingProgressMgr);
                }
            }
        }


        /// <summary>
        /// Creates a new GameSetupInfo object based on the current graphicsDevice and contentManager
        /// from the game.
        /// </summary>
        /// <returns></returns>
        public GameSetupInfo CreateGameSetupInfo()
        {
            GameSetupInfo gameInfo = new GameSetupInfo();

            gameInfo.Graphics = game.GraphicsDevice;
            gameInfo.Content = game.Content;
            gameInfo.Drawer = game.Drawer;
            gameInfo.InputManager = game.InputManager;
            // Fixed render target size, whatever the back buffer size.
            gameInfo.RenderTargetWidth = 1280;
            gameInfo.RenderTargetHeight = 720;
            gameInfo.NumPlayers = 1; // this is the default value used when loading the levels.

            gameInfo.LevelName = "";

            return gameInfo;
        }

        /// <summary>
        /// Sets up correctly the activeState to play once again.
        /// </summary>
        protected void RestartCurrentState()
        {
            
            // The same state goes through Deactivate and Activate again, and leaving the game
            // state still reports the game as finished.
            ChangeState(activeState, loadingProgressMgr);
        }

        /// <summary>
        /// Transitions to the next level if there are more left, otherwise, returns to the menu.
        /// </summary>
        protected void GoToNextLevel()
        {
            LevelManager levelManager = LevelManager.Instance;

            // IndexOf gives -1 when the current level is not in the list, and that path returns to
            // the menu.
            int index = levelManager.GameLevels.IndexOf(gameSetupInfo.Level);
            // Index 7 loads GameLevels[8], so the list must hold at least nine levels. From index
            // 8 on, the game returns to the menu.
            int maxLevelsToPlay = 8;

            //if this is the last level of the game, return to menu
            if (index < 0 || index >= maxLevelsToPlay)
            {
                ChangeState(menuState, loadingProgressMgr);
                return;
            }


            // set the new level
            gameSetupInfo.LevelName = levelManager.GameLevels[index + 1].Name;
            
            //play the new level
            ChangeState(gameState, loadingProgressMgr);
        }

        
        /// <summary>
        /// Activates the passed state, showing on screen a loading screen while
        /// resources are being loaded.
        /// </summary>
        /// <param name="newActiveState"></param>
        public override void ChangeState(IGameState newActiveState, ILoadingProgressMgr loadingProgressMgr)
        {
            // Loaded on first use, before the finished-game notice below needs it.
            if(!AchievementsManager.Instance.AchievementsReady)
                AchievementsManager.Instance.Load();
            
            // Sent before Deactivate, while the finished game is still there. It is also sent on a
            // restart or a move to the next level.
            if(activeState == gameState)
                AchievementsManager.Instance.NotifyGameFinished(gameState.Game);

            // The old state is released before the new one is activated on the worker.
            if (activeState != null)
                activeState.Deactivate(loadingProgressMgr);

            // A null state leaves loading unchanged and starts no worker.
            activeState = newActiveState;

            if (activeState != null)
            {
                // Raised before the worker starts, so Update and Render skip the state that the
                // worker is activating.
                loading = true;
                loadingScreen.Activate(InputType.GamePad);

                // Activate state in a separate thread... this should allow the loading screen to
                // keep updating itself
                worker = new System.ComponentModel.BackgroundWorker();
                worker.DoWork += new System.ComponentModel.DoWorkEventHandler(ActivateNewState);
                worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(NewStateFinishedActivating);
                // NewStateFinishedActivating clears loading and sends the game-starting notice
                // once the activation is done.
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// This method is used by a separate thread to activate a state
        /// so the loading screen can properly update itself.
        /// </summary>
        public void ActivateNewState(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on the worker thread. It reads activeState when the worker runs, not when
            // ChangeState was called.
            activeState.Activate(loadingProgressMgr);
        }

        /// <summary>
        /// This method is used at the end of the thread to activate a new state.
        /// </summary>
        public void NewStateFinishedActivating(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            //Kill the thread
            loadingScreen.Deactivate();
            // Removing works with new delegate instances because delegates compare equal by target
            // and method.
            worker.DoWork -= new System.ComponentModel.DoWorkEventHandler(ActivateNewState);
            worker.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(NewStateFinishedActivating);

            // Cleared only after the loading screen is deactivated, so the state takes over from
            // the next Update.
            loading = false;

            // Sent only once activation has completed, so the game is ready before achievements
            // watch it.
            if(activeState == gameState)
                AchievementsManager.Instance.NotifyGameStarting(gameState.Game);
        }

        /// <summary>
        /// Used to signal the main thread that we need to load resources for the different states.
        /// </summary>
        public void LoadStatesResources(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Reports 5 to 35 percent. The states then fill 40–45 and 45–100. For example, the
            // menu reporting 50 inside 45–100 puts the parent at 72.5.
            LoadDescManagers();

            ILoadingProgressMgr mgr = NestedLoadingProgressMgr.StartRange(loadingProgressMgr, 40, 45);
            states[0].LoadContent(mgr);

            mgr = NestedLoadingProgressMgr.StartRange(loadingProgressMgr, 45, 100);
            states[1].LoadContent(mgr);
            // Reported explicitly, so the total ends at 100 whatever the states report last.
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 100);
        }

        /// <summary>
        /// Finished loading the states, time to start the menu, and shut down the thread.
        /// </summary>
        public void FinishedLoadingStatesResources(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            loadingScreen.Deactivate();
            worker.DoWork -= new System.ComponentModel.DoWorkEventHandler(LoadStatesResources);
            worker.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(FinishedLoadingStatesResources);

            //start the latest active state
            ChangeState(menuState, loadingProgressMgr);

            #region DEBUG_CODE
            //Profiler timings end here (to keep track of the time it takes to load the level)
            Shared.Utils.Profiler.Instance.TickFinished();
            // The profiler tick ends here, after ChangeState has already started the menu's
            // activation on a new worker.
            Shared.Utils.Profiler.Instance.LogProfilerToTTY();
            #endregion
        }

        /// <summary>
        /// Loads all the desc managers in usage for this
        /// screen.  Sets their progress information
        /// </summary>
        private void LoadDescManagers()
        {
            // Ended by name at the bottom of this method, so both strings must match.
            Shared.Utils.Profiler.Instance.StartProfiling("Load Logic Desc Managers", Color.LightBlue);

            //load the particle systems managers
            Type[] userTypes = new Type[] { 
                typeof(PondDesc) //specific additional particle systems
            };

            // PondDesc is registered as an extra particle system type next to the built-in ones.
            ParticleSystemDescManager.Instance.Load(userTypes);
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 5);

            //load the enemies desc
            EnemyDescManager.Instance.LoadEnemyDescs();
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 10);

            //load the levels
            LevelManager.Instance.LoadLevels();
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 15);
            // Needs the levels loaded by the line above.
            LevelManager.Instance.LoadLevelImages(this.game.Content);
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 20);

            //setup the plain color texture
            PlainColorTexture.CreatePlainTexture(game.GraphicsDevice);
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 25);

            //setup the megatextures
            SharedMegaTextures.GenerateSharedMegaTextures(game.GraphicsDevice);
            NestedLoadingProgressMgr.ReportPercentage(loadingProgressMgr, 35);

            //Load player info.
            this.gameSetupInfo.PlayerSetupInfo = PlayerSetupInfo.LoadPlayerInfo();

            Shared.Utils.Profiler.Instance.EndProfiling("Load Logic Desc Managers");
        }
    }
}
