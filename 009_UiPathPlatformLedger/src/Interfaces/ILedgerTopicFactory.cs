using UiPath.Platform.Ledger.Common;

namespace UiPath.Platform.Ledger.Interfaces;

/// <summary>
/// Provides methods to generate topics for a component, later identified by a <paramref name="componentId"/>.
/// </summary>
public interface ILedgerTopicFactory
{
    /// <summary>
    /// Provides methods to generate topics for a component, later identified by a <paramref name="componentId"/>.
    /// </summary>
    IEnumerable<LedgerTopic> Create(string componentId);
}
