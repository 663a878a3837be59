using System.Data;

namespace UiPath.Scheduler.Core.DataAccess;

/// <summary>
/// Column type as reported by the database; Precision and Scale stay null when not relevant.
/// </summary>
public class DbTypeInfo : IDbTypeInfo
{
    public string DbTypeName { get; set; }
    public DbType DbType { get; set; }
    public int? Precision { get; set; }
    public int? Scale { get; set; }

    public override string ToString() => DbTypeName;
}
