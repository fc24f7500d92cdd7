/*
 * Lets the user pick a chapter of nine levels and shows how many of that chapter's levels they
 * have completed in the chosen game mode. Left and right input from FocusManagement reaches
 * ChangeSelection, which keeps the index in range and raises SelectedLevelChangedEvent only on a
 * real change. Render recounts the completed levels every frame from User, so User and GameMode
 * must be set before the first Render, and LoadResources must run before it too.
 */
using System;

using Microsoft.Xna.Framework;

using Shared.GUI2D;
using SpyderSetupInfo;

namespace SpyderFrontend
{
    /// <summary>
    /// Chooses a chapter of nine levels with left and right: it shows the chapter and how
    /// many of its levels the user has completed in the game mode.
    /// </summary>
    public class LevelSelectorControl : Control
    {
        public const int LevelsPerChapter = 9;

        private ShadowTextLabel chapterLabel;
        private ShadowTextLabel completedLabel;
        private int selectionIndex;
        private FocusManagement focusManagement;

        public event EventHandler SelectedLevelChangedEvent;

        #region Properties
        public UserInfo User { get; set; }
        public GameType GameMode { get; set; }

        /// <summary>
        /// The chosen chapter
        /// </summary>
        public int SelectionIndex
        {
            get { return selectionIndex; }
        }

        private int NumChapters
        {
            // Integer division counts only full chapters: 27 levels give 3 chapters, and 30 levels
            // also give 3, so the three leftover levels cannot be chosen.
            get { return LevelManager.Instance.TotalGameLevels / LevelsPerChapter; }
        }
        #endregion

        public LevelSelectorControl(Screen screen, string fontName, Vector2 chapterPos, Vector2 countPos)
            : base(screen, chapterPos, GUILocation.Center)
        {
            this.chapterLabel = new ShadowTextLabel(screen, fontName, "", Color.White, Color.Black, 2,
                chapterPos, GUILocation.Center);
            this.completedLabel = new ShadowTextLabel(screen, fontName, "", Color.White, Color.Black, 2,
                countPos, GUILocation.Center);
            this.focusManagement = new FocusManagement(screen.InputManager);
        }

        public override void LoadResources()
        {
            chapterLabel.LoadResources();
            completedLabel.LoadResources();
        }

        public override void HookInput(bool hook)
        {
            focusManagement.RegisterCallbacks(hook);
            focusManagement.UseLeftAndRightControls(hook, OnSelectPreviousChapter, OnSelectNextChapter);
        }

        public override void Render(float elapsedInSecs)
        {
            int completed = 0;
            for (int i = 0; i < LevelsPerChapter; ++i)
            {
                // Chapter index 2 reads records 18 to 26, so LevelRecords must hold at least
                // (selectionIndex + 1) * 9 entries.
                LevelUserRecords records = User.LevelRecords[selectionIndex * LevelsPerChapter + i];
                // A level counts as completed once its best score in the current game mode is
                // above zero.
                if (records.GetBestScore(GameMode) > 0)
                    completed++;
            }

            chapterLabel.Text = "<  Chapter " + (selectionIndex + 1) + "  >";
            completedLabel.Text = completed + " of " + LevelsPerChapter + " levels completed";
            chapterLabel.Render(elapsedInSecs);
            completedLabel.Render(elapsedInSecs);
        }

        #region Event handlers
        public void OnSelectPreviousChapter()
        {
            ChangeSelection(-1);
        }

        public void OnSelectNextChapter()
        {
            ChangeSelection(1);
        }
        #endregion

        private void ChangeSelection(int step)
        {
            // Clamping keeps the step at the ends: from chapter 0, a step of -1 gives 0 again, and
            // the check below then drops it without raising the event.
            int newIndex = MathHelper.Clamp(selectionIndex + step, 0, NumChapters - 1);
            // Input that arrives while the owning screen is inactive changes nothing.
            if (!screen.Active || newIndex == selectionIndex)
                return;

            selectionIndex = newIndex;
            if (SelectedLevelChangedEvent != null)
                SelectedLevelChangedEvent(this, EventArgs.Empty);
        }
    }
}
