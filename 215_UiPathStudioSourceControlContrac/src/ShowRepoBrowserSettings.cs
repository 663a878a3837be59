/*
 * Optional settings for showing the repository browser, holding just its title.
 */
namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public class ShowRepoBrowserSettings
    {
        public string Title { get; set; }
    }
}
