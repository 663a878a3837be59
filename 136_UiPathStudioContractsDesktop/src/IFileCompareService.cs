using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// Shows two files side by side with their differences (the studio's compare window).
    /// </summary>
    public interface IFileCompareService
    {
        Task CompareAsync(string leftPath, string rightPath, string leftTitle, string rightTitle);
    }
}
