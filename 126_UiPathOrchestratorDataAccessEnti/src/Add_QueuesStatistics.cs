/*
 * Adds queue statistics support. Two scripts read through TSql.GetSqlFromResouce from the
 * AddQueuesStatistics resource group create a date-truncation function and a statistics function.
 * A stored procedure is then created with its body taken from a third script. Down removes the
 * procedure and the truncation function.
 */
using System.Data.Entity.Migrations;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    
    public sealed partial class Add_QueuesStatistics : DbMigration
    {
        #region Methods

        public override void Up()
        {
            Sql(TSql.GetSqlFromResouce("AddQueuesStatistics", "Create_ufnTruncDate_Function.sql"));
            Sql(TSql.GetSqlFromResouce("AddQueuesStatistics", "Create_GetQueueProcessingRecordsStatistics_Function.sql"));
            // The procedure's parameters are declared here: two DateTime bounds, an int tenant id
            // and a string of queue names.
            CreateStoredProcedure(
                "dbo.spRecalculateQueueProcessingRecordsStatistics",
                p => new
                {
                    fromDateTime = p.DateTime(),
                    toDateTime = p.DateTime(),
                    tenantId = p.Int(),
                    queueNames = p.String()
                },
                TSql.GetSqlFromResouce("AddQueuesStatistics", "Create_RecalculateQueueProcessingRecordsStatistics_StoredProcedure.sql"));
        }

        public override void Down()
        {
            DropStoredProcedure("dbo.spRecalculateQueueProcessingRecordsStatistics");
            Sql("DROP FUNCTION ufnTruncDate");
        }

        #endregion
    }
}
