namespace Shared.GameStateMachine
{
    /// <summary>
    /// Tells how much of a loading task has been done, from 0 to 100.
    /// </summary>
    public interface ILoadingProgressMgr
    {
        float FinishPercentage { get; set; }
    }

    /// <summary>
    /// A loading progress that can be split in ranges: the 0-100 of a child
    /// lands on the from-to range of its parent.
    /// </summary>
    public class NestedLoadingProgressMgr : ILoadingProgressMgr
    {
        private ILoadingProgressMgr parent;
        private float from;
        private float to;
        private float finishPercentage;

        /// <summary>
        /// Creates a root progress
        /// </summary>
        public NestedLoadingProgressMgr()
        {
        }

        private NestedLoadingProgressMgr(ILoadingProgressMgr parent, float from, float to)
        {
            this.parent = parent;
            this.from = from;
            this.to = to;
        }

        public float FinishPercentage
        {
            get { return finishPercentage; }
            set
            {
                finishPercentage = value;
                if (parent != null)
                    parent.FinishPercentage = from + (to - from) * value / 100.0f;
            }
        }

        /// <summary>
        /// Gives a child progress whose 0-100 lands on the from-to range of the parent.
        /// </summary>
        public static ILoadingProgressMgr StartRange(ILoadingProgressMgr parent, float from, float to)
        {
            return new NestedLoadingProgressMgr(parent, from, to);
        }

        /// <summary>
        /// Sets the percentage done of a progress, if there is one.
        /// </summary>
        public static void ReportPercentage(ILoadingProgressMgr mgr, float percentage)
        {
            if (mgr != null)
                mgr.FinishPercentage = percentage;
        }
    }
}
