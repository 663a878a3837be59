/*
 * Holds one asset parsed from CSV; Value holds an int, string array, bool or string depending on
 * Type.
 */
using UiPath.Orchestrator.Web.ClientV3;

namespace UiPath.CommandLine.Core.Models
{
    public class AssetModel
    {
        public string Name { get; set; }
        public AssetValueType2 Type { get; set; }
        public object Value { get; set; }
        public string Description { get; set; }
    }
}
