namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Options representing overwrite options when exporting. 
    /// </summary>
    public enum OverwriteOptions
    {
        /// <summary>
        /// The values start at 1, so default(OverwriteOptions) is 0 and matches neither member.
        /// </summary>
        DoNotOverwrite = 1,
        Overwrite = 2
    }
}
