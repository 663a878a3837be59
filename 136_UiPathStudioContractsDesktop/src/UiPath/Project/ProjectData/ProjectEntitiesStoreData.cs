namespace UiPath.Project.ProjectData
{
    /// <summary>
    /// An entities store as the project file records it.
    /// </summary>
    public class ProjectEntitiesStoreData : System.ICloneable
    {
        public object Clone() => MemberwiseClone();

        public string ServiceDocument { get; set; }

        public string UniqueReference { get; set; }
    }
}
