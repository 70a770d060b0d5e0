using System;
using System.Collections.Generic;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Stores the results of a Print Scheduler Action
    /// </summary>
    public class PrintSchedulerResults
    {
        /// <summary>
        /// Creates a new instance of PrintSchedulerResults
        /// </summary>
        public PrintSchedulerResults()
        {
            // Messages starts empty so callers, like the catch blocks in actions, can Add without
            // a null check. The public setter can still replace it with null.
            Messages = new List<ActionMessage>();
        }

        /// <summary>
        /// Gets or sets a collection of messages as a result of performing the action
        /// </summary>
        public List<ActionMessage> Messages { get; set; }

        /// <summary>
        /// Gets or sets an exception that occurred while running the action.  Not all actions throw exceptions. 
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Gets or sets the overall status of the action that was performed
        /// </summary>
        public ActionStatus Status { get; set; }
    }
}
