namespace UiPath.Project.ProjectData
{
    /// <summary>
    /// How the project's jobs run: whether they can be paused and whether they run in the
    /// picture-in-picture session.
    /// </summary>
    public class RuntimeOptions
    {
        public bool IsPausable { get; set; }

        /// <summary>The project was checked to run in the picture-in-picture session.</summary>
        public bool ReadyForPiP { get; set; }

        /// <summary>The project's jobs start in the picture-in-picture session.</summary>
        public bool StartsInPiP { get; set; }

        /// <summary>The project's jobs can be persisted while they wait and resumed later.</summary>
        public bool SupportsPersistence { get; set; }

        /// <summary>The project's jobs need a user at the machine (they cannot run unattended).</summary>
        public bool RequiresUserInteraction { get; set; }
    }
}
