using System.Data;
using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

namespace UiPath.Platform.Rbac.Persistence.Migrations;

/// <summary>
/// base Migration to update the resource type in the role table for the system-defined roles.
/// For the organization level system-defined roles, set the resource type to Organization.
/// </summary>
[ExcludeFromCodeCoverage]
public abstract class MigrationToUpdateResourceTypeInExistingRoles : Migration
{
    /// <summary>
    /// Resource Type value to be updated for null value in the existing roles table
    /// </summary>
    public abstract string ResourceTypeDefaultValue { get; set; }

    /// <summary>
    /// Up
    /// </summary>
    public override void Up()
    {
        // Runs on the migration's own connection and transaction, so the update commits or rolls
        // back together with the migration.
        Execute.WithConnection(UpdateResourceTypeInExistingRoles);
    }

    /// <summary>
    /// Down
    /// </summary>
    public override void Down()
    {
        // Sets every role's resource type back to null, including values not written by Up.
        Execute.WithConnection(ResetResourceTypeToNullForRoles);
    }

    private void UpdateResourceTypeInExistingRoles(IDbConnection connection, IDbTransaction transaction)
    {
        var query = $@"UPDATE
                {Schemas.Rbac}.{Tables.Roles}
            SET
                {Columns.ResourceType} = @ResourceType
            WHERE
                {Columns.ResourceType} IS NULL";

        // A null default becomes an empty string, so the parameter is always sent and matching
        // rows are set to the empty string.
        ExecuteQuery(connection, transaction, query, ResourceTypeDefaultValue ?? string.Empty);
    }

    private void ResetResourceTypeToNullForRoles(IDbConnection connection, IDbTransaction transaction)
    {
        var query = $@"UPDATE
                rbac.Roles
            SET
                ResourceType = NULL";

        // No resource type is passed here, so the command is sent without parameters.
        ExecuteQuery(connection, transaction, query);
    }

    private static void ExecuteQuery(IDbConnection connection, IDbTransaction transaction, string query, string? resourceType = null)
    {
        using var cmd = connection.CreateCommand();
        cmd.CommandText = query;
        cmd.CommandType = CommandType.Text;
        cmd.Transaction = transaction;
        if (resourceType != null)
        {
            var parameter = cmd.CreateParameter();
            parameter.ParameterName = "@ResourceType";
            parameter.Value = resourceType;
            cmd.Parameters.Add(parameter);
        }
        cmd.ExecuteNonQuery();
    }
}
