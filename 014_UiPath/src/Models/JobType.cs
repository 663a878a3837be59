namespace UiPath.Models
{
    /// <summary>The kinds of job in <see cref="JobModel.Type"/>.</summary>
    public static class JobType
    {
        /// <summary>A job that the user starts in the session.</summary>
        public const int LocalUser = 1;
        /// <summary>A job that the robot service runs (interactive, or outside the console session).</summary>
        public const int LocalService = 2;
    }
}
