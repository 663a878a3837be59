using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Common.DTOs;

namespace UiPath.TestManagementHub.WebApiCommon.Service.Impl;

/// <summary>
/// Orders tables so that each comes after the tables it depends on, drops skipped ones, then checks
/// that every remaining table has a single-column key.
/// </summary>
public class TablesComposer : ITablesComposer
{
    public IEnumerable<TableInfoDto> Compose(
        IEnumerable<TableInfoDto> tables,
        IEnumerable<TableInfoDto> tablesToSkip,
        IEnumerable<TableInfoDto> tablesToStartWith)
    {
        var orderedTables = OrderTables(tables, tablesToStartWith);
        // Skipping happens after ordering, so a skipped table still releases its dependents while
        // the order is built.
        var tablesWithoutSkippedTables = RemoveSkippedTables(orderedTables, tablesToSkip);
        ValidateTables(tablesWithoutSkippedTables);

        return tablesWithoutSkippedTables;
    }

    private static IList<TableInfoDto> RemoveSkippedTables(IEnumerable<TableInfoDto> tables, IEnumerable<TableInfoDto> tablesToSkip)
    {
        return tables
            .Where(c=>
            tablesToSkip?.Any(table => table.Schema == c.Schema && table.Name == c.Name) != true)
            .ToList();
    }

    private static IList<TableInfoDto> OrderTables(IEnumerable<TableInfoDto> tables, IEnumerable<TableInfoDto> tablesToStartWith)
    {
        // The dependency lists are changed below, so copies protect the caller's DTOs.
        var originalList = tables
            .Select(c => c.Copy())
            .ToList();
        var orderList = new List<TableInfoDto>();
        var queue = new Queue<TableInfoDto>();

        foreach (var tableDto in tablesToStartWith.ToList())
        {
            // Each start table must appear in tables exactly once, or Single throws.
            var table = originalList.Single(c => c.Name == tableDto.Name && c.Schema == tableDto.Schema);

            queue.Enqueue(table);
            originalList.Remove(table);
        }

        while (queue.Count != 0)
        {
            var table = queue.Dequeue();

            orderList.Add(table);
            // The loop walks a snapshot, since matching tables are removed from originalList
            // during it.
            foreach (var associatedTable in originalList.ToList())
            {
                //remove the associated table from the dependent ones
                associatedTable.AssociatedTables.RemoveAll(t1 => t1.Schema == table.Schema && table.Name == t1.Name);

                // A table becomes ready once every table it depends on has been placed. Tables
                // with no dependencies start out ready too.
                if (associatedTable.AssociatedTables.Count == 0)
                {
                    queue.Enqueue(associatedTable);
                    originalList.Remove(associatedTable);
                }
            }
        }

        // Anything still unplaced is part of, or depends on, a cycle. A missing dependency that
        // never appears in the list lands here as well.
        if (originalList.Any())
        {
            throw new InvalidOperationException(
                $"Tables with circular dependencies were found: {string.Join(", ", originalList.Select(c => c.TableNameWithSchema))}."
            );
        }

        return orderList;
    }

    private static void ValidateTables(IList<TableInfoDto> tables)
    {
        foreach (var table in tables)
        {
            var privateKeyNumber = table.Columns.Count(c => c.IsPrivateKey);
            // Tables with no key or a composite key are both rejected, so exactly one key column
            // is allowed.
            if (privateKeyNumber == 0)
            {
                throw new InvalidOperationException($"Table {table.TableNameWithSchema} does not have a private key.");
            }

            if (privateKeyNumber > 1)
            {
                throw new InvalidOperationException($"Table {table.TableNameWithSchema} has PK with multiple columns.");
            }
        }
    }
}
