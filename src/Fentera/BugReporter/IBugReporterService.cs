using UnityEngine;

namespace Fentera.BugReporter
{
    using Action = System.Action;
    /// <summary>
    /// A service that stores or sends bug reports, one at a time.
    /// </summary>
    public interface IBugReporterService
    {
        Action OnReportFailed { get; set; }
        Action OnReportSucceeded { get; set; }

        /// <summary>
        /// False while a report is still being sent.
        /// </summary>
        bool CanSubmit { get; }

        void Initialize(MonoBehaviour a_rootBehaviour);
        void SubmitBug(BugReport a_bugReport);
    }
}
