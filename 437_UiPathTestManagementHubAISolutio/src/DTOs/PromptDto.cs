/*
 * Identifies a prompt by its category and optional subcategory.
 */
namespace UiPath.TestManagementHub.AISolutions.Abstractions.DTOs
{
    public class PromptDto
    {
        public string Category { get; set; }

        public string SubCategory { get; set; }
    }
}
