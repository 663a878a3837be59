/*
 * Carries the name for a new solution, which starts empty rather than null.
 */
namespace UiPath.Studio.Solutions.Models
{
    public class NewSolutionDtoRequest
    {
        public string Name { get; set; } = string.Empty;
    }
}
