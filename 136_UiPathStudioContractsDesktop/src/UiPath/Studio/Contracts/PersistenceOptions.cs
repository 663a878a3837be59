namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A kind of file that a file dialog offers: its description and extensions.
    /// </summary>
    public class PersistenceOptions
    {
        public PersistenceOptions()
        {
        }

        public PersistenceOptions(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public string FileDescription { get; set; }

        /// <summary>Extensions with their dot, such as ".pfx".</summary>
        public string[] Filters { get; set; }
    }
}
