using Seagull.Services.PrintScheduler.Contracts;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// The result of a <see cref="PrintAction"/> <see cref="PrintSchedulerAction{TResult}.RunAsync"/> task.
    /// </summary>
    public class PrintActionResult : PrintSchedulerResults
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrintActionResult"/> class.
        /// </summary>
        public PrintActionResult()
        { }
    }
}
