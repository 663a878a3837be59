namespace UiPath.Studio.Shell
{
    /// <summary>
    /// The shell's settings shared by every profile: whether the window minimizes while a run
    /// goes on, the update channel chosen (its name), and the recent projects (serialized).
    /// </summary>
    public class ShellSettings
    {
        public bool MinimizeOnRun { get; set; }

        public string PrefferedUpdateChannel { get; set; }

        public string RecentProjects { get; set; }
    }

    /// <summary>
    /// The shell's settings of one profile: the layout of its panels (serialized); null until the
    /// profile has saved one.
    /// </summary>
    public class ShellProfileSettings
    {
        public string Layout { get; set; }
    }
}
