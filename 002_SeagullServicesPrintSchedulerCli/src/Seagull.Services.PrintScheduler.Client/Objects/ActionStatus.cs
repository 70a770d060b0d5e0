namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// The PrintScheduler client side action status values. 
    /// </summary>
    public enum ActionStatus
    {
        /// <summary>
        /// Cancelled is -1 so that default(ActionStatus) is Created (0).
        /// </summary>
        Cancelled = -1,
        Created = 0,
        Submitted = 1,
        Started = 2,
        Success = 3,
        Failure = 4,
        Timeout = 5,
    }
}
