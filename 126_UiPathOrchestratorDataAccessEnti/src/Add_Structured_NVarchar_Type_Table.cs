/*
 * Creates the table type dbo.NVarcharStructuredType with one Key column, NVARCHAR(200), not null
 * and primary key, so duplicate keys are rejected; Down drops it by that name.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Add_Structured_NVarchar_Type_Table : DbMigration
    {
        public override void Up()
        {
            Sql(string.Format("CREATE TYPE [dbo].[{0}] AS TABLE ([{1}] NVARCHAR({2}) NOT NULL PRIMARY KEY)", "NVarcharStructuredType", "Key", 200));
        }
        
        public override void Down()
        {
            Sql("DROP TYPE [dbo].[NVarcharStructuredType]");
        }
    }
}
