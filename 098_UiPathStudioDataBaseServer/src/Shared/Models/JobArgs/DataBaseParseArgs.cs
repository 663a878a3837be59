using System;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs
{
    /// <summary>
    /// Base of the jobs sent to the database server: the file they are about.
    /// </summary>
    [Serializable]
    public class DataBaseParseArgs
    {
        public string FileName { get; set; }
    }
}
