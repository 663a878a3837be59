namespace UiPath.Project.ProjectData
{
    /// <summary>What a project builds: a process (run in its own host, in the studio's process or in an intern host), a library, tests.</summary>
    public enum OutputType
    {
        Default,
        Process,
        Library,
        Tests,
        TestProject,
        TestAutomationProcess,
        InProcess,
        InternHostProcess
    }

    /// <summary>The studio profile that a project is made for.</summary>
    public enum ProjectProfile
    {
        Development,
        Business
    }
}
