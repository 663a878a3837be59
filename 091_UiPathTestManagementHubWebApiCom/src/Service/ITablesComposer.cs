/*
 * Combines table info lists from a full set, a set of tables to skip and a set of tables to start
 * with.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.DTOs;

namespace UiPath.TestManagementHub.WebApiCommon.Service;

public interface ITablesComposer
{
    IEnumerable<TableInfoDto> Compose(
        IEnumerable<TableInfoDto> tables,
        IEnumerable<TableInfoDto> tablesToSkip,
        IEnumerable<TableInfoDto> tablesToStartWith);
}
