/*
 * Column type description: database type name, ADO.NET DbType, and optional precision and scale.
 */
using System.Data;

namespace UiPath.Scheduler.Core.DataAccess
{
    public interface IDbTypeInfo
    {
        string DbTypeName { get; }
        DbType DbType { get; }
        int? Precision { get; }
        int? Scale { get; }
    }
}
