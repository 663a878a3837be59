/*
 * Describes one table column by its name, type text and key flag.
 */
namespace UiPath.TestManagementHub.Common.DTOs
{
    public class ColumnDto
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public bool IsPrivateKey { get; set; }
    }
}
