using System.Threading.Tasks;
using System.Windows.Media;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// Supplies the badge image drawn over an item's icon (null for none).
    /// </summary>
    public interface IBadgeService<in T>
    {
        Task<ImageSource> GetBadgeAsync(T item);
    }
}
