namespace UiPath.Studio.Governance.Models
{
    /// <summary>
    /// What is shown of the loaded governance policy: its name.
    /// </summary>
    public class ConfigInfo
    {
        public string Name { get; set; }
    }
}
