using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces.UI
{
    /// <summary>
    /// Check run before a checkout. A result of true stops processing and false lets it continue.
    /// </summary>
    public interface IBeforeCheckoutCheck
    {
        /// <summary>
        /// Gets the id of the source control provider where this action should be triggered.
        /// </summary>
        string SourceControldId { get; }

        /// <summary>
        /// Executes the predefined action
        /// </summary>
        /// <param name="args">Information about the checkout</param>
        /// <returns>False if the index change processing can continue. True if it should be stopped.</returns>
        Task<bool?> Execute(BeforeCheckoutCheckArgs args);
    }
}
