namespace Seagull.Services.PrintScheduler.Contracts
{
    /// <summary>
    /// The status of a task on the Print Scheduler service
    /// </summary>
    public enum PrintSchedulerTaskStatus
    {
        Created,
        Submitted,
        Started,
        Success,
        Failure,
        Timeout
    }

    /// <summary>
    /// The severity of a task message
    /// </summary>
    public enum MessageSeverity
    {
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// The number of colors of an exported image
    /// </summary>
    public enum ColorDepth
    {
        Mono,
        ColorDepth16,
        ColorDepth256,
        ColorDepth24bit
    }

    /// <summary>
    /// The device an image resolution is taken from
    /// </summary>
    public enum ImageResolution
    {
        Screen,
        Printer
    }
}
