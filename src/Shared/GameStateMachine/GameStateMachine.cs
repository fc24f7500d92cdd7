using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Shared.GameStateMachine
{
    /// <summary>
    /// A state of the game (the frontend, the game itself...) that the state machine
    /// loads, activates, updates and renders.
    /// </summary>
    public interface IGameState
    {
        bool Active { get; }
        bool StateFinished { get; }
        bool ContentReady { get; }

        void LoadContent(ILoadingProgressMgr loadingProgressMgr);
        void UnloadContent();
        void Activate(ILoadingProgressMgr loadingProgressMgr);
        void Deactivate(ILoadingProgressMgr loadingProgressMgr);
        void Update(GameTime gameTime);
        void Render(float elapsedTimeInSecs);
    }

    /// <summary>
    /// Keeps the states of a game in the order they were added and passes
    /// the updates and renders to the active one.
    /// </summary>
    public class GameStateMachine
    {
        protected List<IGameState> states = new List<IGameState>();
        protected IGameState activeState;

        /// <summary>
        /// The state that is updated and rendered now
        /// </summary>
        public IGameState ActiveState
        {
            get { return activeState; }
        }

        public void AddState(IGameState state)
        {
            states.Add(state);
        }

        /// <summary>
        /// Loads what the machine needs; the game's machine loads its states in its own way
        /// </summary>
        public virtual void LoadContent(ILoadingProgressMgr progressMgr)
        {
        }

        public virtual void UnloadContent()
        {
            foreach (IGameState state in states)
                state.UnloadContent();
        }

        public virtual void Update(GameTime gameTime)
        {
            if (activeState != null)
                activeState.Update(gameTime);
        }

        public virtual void Render(float elapsedTimeInSecs)
        {
            if (activeState != null)
                activeState.Render(elapsedTimeInSecs);
        }

        /// <summary>
        /// Deactivates the active state and activates the new one.
        /// </summary>
        public virtual void ChangeState(IGameState newActiveState, ILoadingProgressMgr loadingProgressMgr)
        {
            if (activeState != null)
                activeState.Deactivate(loadingProgressMgr);

            activeState = newActiveState;

            if (activeState != null)
                activeState.Activate(loadingProgressMgr);
        }
    }
}
