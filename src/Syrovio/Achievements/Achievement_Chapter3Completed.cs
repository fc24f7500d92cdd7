/*
 * Unlocks its achievement at the end of a game when every level record from index 18 to 26 has a
 * positive normal best score.
 */
using SpyderSetupInfo;

namespace Syrovio.Achievements
{
    public class Chapter3Completed : BaseAchievement
    {
        #region Properties
        public override AchievementType Type
        {
            get { return AchievementType.Chapter3Completed; }
        }
        #endregion

        public Chapter3Completed(AchievementsManager manager) : base(manager)
        {
            manager.GameFinished += new AchievementManagerDelegate(OnGameFinished);
        }

        public void OnGameFinished()
        {
            if(IsAchieved || manager.Game == null)
                return;

            UserInfo userInfo = manager.Game.UserInfo;

            bool chapterCompleted = true;
            // The flag stops the loop at the first failing record; for example, a zero score at
            // index 20 leaves it false and skips Achieved.
            for(int i = 18; i < 27 && chapterCompleted; ++i)
            {
                chapterCompleted = userInfo.LevelRecords[i].BestScoreNormal > 0;
            }

            if(chapterCompleted)
                Achieved();
        }
    }
}
