/*
 * SAP connection settings and five integer weights for an RFC heatmap request, compared by value.
 */
namespace UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;

public class HeatmapSapRfcRequestDto
{
    public string IPAddress { get; set; } = string.Empty;
    public string SystemName { get; set; } = string.Empty;
    public string SystemNumber { get; set; } = string.Empty;
    public string Client { get; set; } = string.Empty;
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public Guid ConnectorId { get; set; }

    #region Weights
    /// <summary>
    /// HeatmapRfcRequestParameters holds fields of these names as strings, so these ints must be
    /// written as text before they fit there.
    /// </summary>
    public int User { get; set; }
    public int Exes { get; set; }
    public int Time { get; set; }
    public int Comp { get; set; }
    public int Intense { get; set; }
    #endregion

    /// <summary>
    /// Equal only when obj is this type (or derives from it) and all twelve fields match, with
    /// strings compared by ordinal ==.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is not HeatmapSapRfcRequestDto modelB)
            return false;

        return modelB.IPAddress == IPAddress &&
               modelB.SystemName == SystemName &&
               modelB.SystemNumber == SystemNumber &&
               modelB.Client == Client &&
               modelB.Username == Username &&
               modelB.Password == Password &&
               modelB.ConnectorId == ConnectorId &&
               modelB.User == User &&
               modelB.Exes == Exes &&
               modelB.Time == Time &&
               modelB.Comp == Comp &&
               modelB.Intense == Intense;
    }

    /// <summary>
    /// Hashes only the six connection strings, so settings that differ just in ConnectorId or the
    /// weights share a hash but stay unequal.
    /// </summary>
    public override int GetHashCode() => Math.Abs(HashCode.Combine(IPAddress, SystemName, SystemNumber, Client, Username, Password));

}
