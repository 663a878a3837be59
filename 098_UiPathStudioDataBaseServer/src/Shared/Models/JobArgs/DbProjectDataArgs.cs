namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs
{
    /// <summary>
    /// The project that the database is built for.
    /// </summary>
    public class DbProjectDataArgs
    {
        public string[] Assemblies { get; set; }

        public string ProjectFolder { get; set; }
    }
}
