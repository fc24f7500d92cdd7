/*
 * Runs the title screen: it fades the background in, blinks the start prompt, and waits for Enter,
 * A or Start to begin, or for Esc or B to quit through QuitGameEvent. A start press moves a small
 * state machine that Update steps through once per frame, from waiting to storage selection to
 * Finished. At Finished, the user's name and input type are written into the shared GameSetupInfo
 * and ScreenFinishedEvent is raised. Activate resets the timers and state and subscribes the input
 * and sign-in handlers, and Deactivate removes them. A sign-in event outside the waiting state can
 * also push the flow on, using the gamer's tag as the user name.
 */
using System;

using SpyderFrontend;

using Shared.GUI2D;
using SpyderSetupInfo;
using Shared.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;

using Shared.Utils;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpyderFrontend
{
    public class InitialScreen : SpyderScreen
    {
        /// <summary>
        /// States only move forward during one pass: WaitingForButtonPress until a start press,
        /// then SelectingStorage (SigningInUser is set and at once replaced), then Finished. Only
        /// Activate returns the state to WaitingForButtonPress.
        /// </summary>
        public enum ScreenState
        {
            WaitingForButtonPress = 0,
            SigningInUser = 1,
            SelectingStorage = 2,
            Finished = 3
        }

        public static string DefaultUserName = "user";

        /// <summary>
        /// Esc or B raises QuitGameEvent only once this many seconds have passed since Activate, so
        /// a release arriving within the first 0.15 s is ignored.
        /// </summary>
        private const float MinTimeToAllowAnotherExitMessageBox = 0.15f;

        /// <summary>
        /// Seconds for the background mask to go from black to full color.
        /// </summary>
        public const float FadeInTime = 2f;

        private GameSetupInfo setupInfo;
        private StorageDevice device = null;
        private StorageContainer container = null;

        private ShadowTextLabel pressAToStartLabel;
        private ShadowTextLabel pressBToExitLabel;
        private Label aButtonLabel;
        private Label bButtonLabel;

        /// <summary>
        /// flashingTimer cycles through one-second periods for the blinking start prompt;
        /// fadeInTimer drives the background fade.
        /// </summary>
        private float flashingTimer = 0f;
        private float fadeInTimer = 0f;

        /// <summary>
        /// Keeps StartSelectingStorageDevice to a single run per activation; Activate clears it.
        /// </summary>
        private bool storageSelectorStarted = false;
        private float timerToAllowAnotherQuit = 0f;

        private ScreenState state;
        public ScreenState State
        {
            get { return state; }
        }

        public string SignedInUserName { get; private set; }

        public InputType ActiveUserInputType { get; private set; } 

        public event ScreenEventDelegate ScreenFinishedEvent;
        public event ScreenEventDelegate QuitGameEvent;

        /// <summary>
        /// Looked up afresh on each read, for player one only; callers check the result for null.
        /// </summary>
        public SignedInGamer SignedInUser
        {
            get
            {
                return XboxGamerUtils.FindSignedInGamer(PlayerIndex.One);
            }
        }

        public StorageContainer StorageContainer
        {
            get { return container; }
        }

        public InitialScreen(ContentManager content,
            GraphicsDevice graphics,
            SpriteBatch spriteBatch,
            InputManager inputManager,
            Rectangle windowRect,
            GameSetupInfo setupInfo,
            BackgroundScene backgroundScene) : base(content, graphics, spriteBatch, inputManager, windowRect, "Initial Screen", backgroundScene)
        {
            this.setupInfo = setupInfo;

            // Keyboard is the default until a gamepad button starts the game.
            ActiveUserInputType = InputType.Keyboard;

            //Logo
            Label logoLabel = new Label( this, "Frontend/Labels/Logo_First_Screen",
                                        new Vector2( 0.5f, 0.35f ), GUILocation.Center );
            AddControl(logoLabel);

            aButtonLabel = new Label( this, "Frontend/Labels/xboxControllerButtonABig", new Vector2( 0.37f, 0.72f ), GUILocation.Center );
            AddControl(aButtonLabel);
            bButtonLabel = new Label( this, "Frontend/Labels/xboxControllerButtonB", new Vector2( 0.414f, 0.873f ), GUILocation.Center );
            AddControl(bButtonLabel);

            pressAToStartLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", "/ Enter to Start", Color.White, Color.Black, 2, new Vector2(0.5f, 0.725f), GUILocation.Center); 
            AddControl(pressAToStartLabel);

            pressBToExitLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont", "/ Esc to Exit", Color.White, Color.Black, 2, new Vector2(0.5f, 0.875f), GUILocation.Center );
            AddControl(pressBToExitLabel);
        }

        /// <summary>
        /// Unsubscribes the handlers if the screen is still active when it is collected.
        /// </summary>
        ~InitialScreen()
        {
            if (Active)
            {
                Deactivate();
            }
        }

        public override void LoadResources()
        {
            base.LoadResources();
        }

        public override void Activate(InputType inputType)
        {
            // Each activation starts from the operating-system account name; a signed-in gamer's
            // tag or a fallback may replace it later.
            SignedInUserName = Environment.UserName;
            state = ScreenState.WaitingForButtonPress;
	        storageSelectorStarted = false;

	        // Active is read before base.Activate, so activating a screen that is already active
	        // does not add a second set of handlers.
	        if (!Active) 
            {
                RegisterCallbacks(true);
	        }

            // Any container left from an earlier pass is disposed, so a new run starts without
            // one.
            if (container != null && !container.IsDisposed)
            {
                container.Dispose();
                container = null;
            }

            //Set actions:
            flashingTimer = 0f;
	        fadeInTimer = 0f;
            BackgroundImageColorMask = Color.Black;
	        timerToAllowAnotherQuit = 0;

	        base.Activate( inputType );
        }

        public override void Deactivate()
        {
	        // Handlers are removed while Active is still true, matching the check in Activate.
	        if (Active) 
            {
		        RegisterCallbacks(false);
	        }
	        base.Deactivate();
        }

        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);

	        // Counts time since activation for the quit delay, in every state.
	        timerToAllowAnotherQuit += elapsedInSecs;

            switch (state)
            {
		        case ScreenState.WaitingForButtonPress:
                    UpdateWaitingForButtonPress(elapsedInSecs);
			        break;
		        case ScreenState.SigningInUser:
                    UpdateSigningInUser(elapsedInSecs);
			        break;
		        case ScreenState.SelectingStorage:
                    UpdateSelectingStorage(elapsedInSecs);
			        break;
		        case ScreenState.Finished:
                    UpdateFinished(elapsedInSecs);
			        break;
            }
        }

        public override void Render(float elapsedInSecs, RenderTarget2D finalRenderTarget)
        {
            Console.WriteLine("Render Initial Scren!");
            SpriteBatch.Begin();

            RenderBackground(elapsedInSecs);

            // The background is drawn first and then every control in list order, so the controls
            // appear over it in one SpriteBatch pass.
            foreach (IControl control in Controls)
            {
                control.Render(elapsedInSecs);
            }

            SpriteBatch.End();
        }

        private void UpdateWaitingForButtonPress(float elapsedInSecs)
        {
            fadeInTimer += elapsedInSecs;
            // Example: after 1 s the mask is 0.5 gray, and from 2 s on it stays at full color.
            float color = Math.Min(1, fadeInTimer/FadeInTime);
            BackgroundImageColorMask = new Color(color, color, color);

            flashingTimer += elapsedInSecs;
            // Wraps the timer into (0, 1], so 1.3 becomes 0.3; the loop also absorbs a frame
            // longer than one second.
            while( flashingTimer > 1)
            {
                flashingTimer -= 1;
            }

            // The prompt and the A icon show for the first half of each second and hide for the
            // second half: at 0.3 they show, at 0.7 they hide.
            pressAToStartLabel.Visible = flashingTimer <= 0.5f;
            aButtonLabel.Visible = flashingTimer <= 0.5f;
        }

        private void UpdateSigningInUser(float elapsedInSecs)
        {
            // While in SigningInUser and the system guide is not showing, the device and container
            // references are dropped.
            if( !Guide.IsVisible )
            {
                device = null;
                container = null;
            }
        }

        private void UpdateSelectingStorage(float elapsedInSecs)
        {
            // Reached on the Update after a start press, because StartSignInProcess moves straight
            // to this state; the flag keeps the selection from starting twice.
            if( !storageSelectorStarted )
            {
                StartSelectingStorageDevice();
	        }
        }

        private void UpdateFinished(float elapsedInSecs)
        {
            // Runs on each Update while the state is Finished, so the user is rebuilt and the
            // event raised on every such frame.
            SetUpUser();
    
	        if( ScreenFinishedEvent != null )
            {
                ScreenFinishedEvent(this);
	        }
        }

        private void RegisterCallbacks(bool register)
        {
            if( register )
            {
                InputManager.KeyReleasedEvent += new OnKeyEvent( OnKeyReleased );
                InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent( OnGamePadAButtonReleased );
                InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent( OnGamePadBButtonReleased );
                InputManager.StartGamePadButtonReleasedEvent += new OnGamePadEvent( OnGamePadStartButtonReleased );
                // Sign-in and sign-out are static events on SignedInGamer, so they must be removed
                // in Deactivate or the screen stays subscribed.
                SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>( OnSignIn );
                SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>( OnSignOut );
            }
            else
            {
                InputManager.KeyReleasedEvent -= new OnKeyEvent( OnKeyReleased );
                InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent( OnGamePadAButtonReleased );
                InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent( OnGamePadBButtonReleased );
                InputManager.StartGamePadButtonReleasedEvent -= new OnGamePadEvent( OnGamePadStartButtonReleased );
                SignedInGamer.SignedIn -= new EventHandler<SignedInEventArgs>( OnSignIn );
                SignedInGamer.SignedOut -= new EventHandler<SignedOutEventArgs>( OnSignOut );
            }
        }

        private void StartSignInProcess()
        {
            // Goes straight to SelectingStorage; the SigningInUser value set by callers is
            // replaced before any Update sees it.
            state = ScreenState.SelectingStorage;
        }

        private void SignedIn()
        {
            SignedInGamer gamer = SignedInUser;
	        if( gamer != null )
            {
		        SignedInUserName = gamer.Gamertag;
		        state = ScreenState.SelectingStorage;
		        StartSelectingStorageDevice();
	        } 
            else 
            {
		        device = null;
                container = null;
		        state = ScreenState.Finished;
                SignedInUserName = "User";
	        }
        }


        private void StartSelectingStorageDevice()
        {
            if(storageSelectorStarted)
            {
		        return;
	        }

	        // Set before the call, so the selection cannot start again during this activation.
	        storageSelectorStarted = true;
	        StorageDeviceSelected();
        }

        private void StorageDeviceSelected()
        {
            // Completes the storage step at once without choosing a device; UpdateFinished runs on
            // the next Update.
            state = ScreenState.Finished;
        }

        private void SetUpUser()
        {
	        // A new UserInfo replaces any earlier one in the shared setupInfo each time this runs.
	        setupInfo.User = new UserInfo(ActiveUserInputType);
	        setupInfo.User.Name = SignedInUserName;
	        setupInfo.User.LoadUserData();
        }


        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
	        if(!Active)
            {
		        return;
	        }

            if (args.key == Microsoft.Xna.Framework.Input.Keys.Enter && state == ScreenState.WaitingForButtonPress)
            {
                ActiveUserInputType = InputType.Keyboard;
                state = ScreenState.SigningInUser;
                StartSignInProcess();
	            return;
            }

            // Escape quits only while waiting and after the quit delay; other keys are ignored.
            if (args.key == Microsoft.Xna.Framework.Input.Keys.Escape &&
                state == ScreenState.WaitingForButtonPress &&
                timerToAllowAnotherQuit >= MinTimeToAllowAnotherExitMessageBox)
            {
                if (QuitGameEvent != null)
                {
                    QuitGameEvent(this);
                }
		        return;
	        }
        }

        public void OnGamePadAButtonReleased(object sender, GamePadEventArgs args)
        {
	        if( !Active )
            {
		        return;
	        }

	        if( state == ScreenState.WaitingForButtonPress )
            {
                // The player index is cast directly to InputType, so the enum's numeric values
                // decide which input type each pad maps to.
                ActiveUserInputType = (InputType)args.playerIndex;
                state = ScreenState.SigningInUser;
                StartSignInProcess();
	        }
        }

        public void OnGamePadBButtonReleased(object sender, GamePadEventArgs args)
        {
            // There is no Active check here; the state and the quit delay alone gate quitting.
            if (state == ScreenState.WaitingForButtonPress &&
                timerToAllowAnotherQuit >= MinTimeToAllowAnotherExitMessageBox)
            {
                if (QuitGameEvent != null)
                {
                    QuitGameEvent(this);
                }
            }
        }

        public void OnGamePadStartButtonReleased(object sender, GamePadEventArgs args)
        {
            if (!Active)
            {
                return;
            }

            if (state == ScreenState.WaitingForButtonPress)
            {
                ActiveUserInputType = (InputType)args.playerIndex;
                state = ScreenState.SigningInUser;
                StartSignInProcess();
            }
        }

        /// <summary>
        /// A sign-in while waiting for the button press is ignored. In any later state SignedIn
        /// runs, and its flag-guarded storage start keeps storage selection from repeating.
        /// </summary>
        public void OnSignIn(object sender, SignedInEventArgs args)
        {
            // if we're in the middle of signing in
            if (SignedInUser != null && state != ScreenState.WaitingForButtonPress)
            {
                SignedIn();
            }
        }
        public void OnSignOut(object sender, SignedOutEventArgs args)
        {
        }
        public void FinishedSelectingStorage(IAsyncResult result)
        {

        }

        public void FinishedOpeningContainer(IAsyncResult result)
        {

        }

    }
}
