using System;

namespace CommonUtilities.PanelConfig
{
    /// <summary>
    /// Thrown by a background job when its CancelHandler says the job must stop.
    /// </summary>
    public class BreakEx : Exception
    {
    }

    /// <summary>
    /// The base of the jobs that run in the background: they tell their progress and look for a
    /// cancel through the handlers the caller sets. The handlers are not saved with the job.
    /// </summary>
    [Serializable]
    public abstract class BackgroundProcessable
    {
        /// <summary>
        /// Progress values that are not a percentage: all are negative, so no percentage can take
        /// them.
        /// </summary>
        public enum ProgressCodes
        {
            ClearProgress = -1,
            OpeningPanel = -2,
            LoggingInPanel = -3,
        }

        /// <summary>
        /// Called with a percentage or one of the ProgressCodes, and a text.
        /// </summary>
        [field: NonSerialized]
        public Action<int, string> ProgressHandler { get; set; }

        /// <summary>
        /// Answers true when the job must stop.
        /// </summary>
        [field: NonSerialized]
        public Func<bool> CancelHandler { get; set; }

        protected void ReportProgress(int progress, string text)
        {
            if (ProgressHandler != null)
            {
                ProgressHandler(progress, text);
            }
        }

        /// <summary>
        /// Throws BreakEx when the CancelHandler asks to stop.
        /// </summary>
        protected void CheckCancel()
        {
            if (CancelHandler != null && CancelHandler())
            {
                throw new BreakEx();
            }
        }
    }
}
