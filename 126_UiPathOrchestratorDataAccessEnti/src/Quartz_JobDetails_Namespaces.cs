using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Quartz_JobDetails_Namespaces : DbMigration, IMigrationMetadata
    {
        private const string NewNamespace = "UiPath.Orchestrator.Scheduling.Jobs.QuartzJob, UiPath.Orchestrator.Scheduling";
        private const string OldNamespace = "UiPath.Abp.Quartz.Jobs.AbpQuartzJob, UiPath.Orchestrator.Scheduling";
        private const string UpdateJobClassNameSql =
            "UPDATE [quartz].[QRTZ_JOB_DETAILS] SET [JOB_CLASS_NAME]='{0}'";
        public override void Up()
        {
            var statement = string.Format(UpdateJobClassNameSql, NewNamespace);

            Sql(IfDbHasQuartzSchema(statement));
        }

        public override void Down()
        {
            var statement = string.Format(UpdateJobClassNameSql, OldNamespace);

            Sql(IfDbHasQuartzSchema(statement));
        }
        
        private static string IfDbHasQuartzSchema(string statement)
        {
            return $@"IF (SELECT [SCHEMA_NAME] FROM [INFORMATION_SCHEMA].[SCHEMATA] WHERE [SCHEMA_NAME] = 'quartz') IS NOT NULL BEGIN {statement} END";
        }

        string IMigrationMetadata.Id
        {
            get { return "201907051139093_Quartz_JobDetails_Namespaces"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        readonly ResourceManager Resources = new ResourceManager(typeof(Quartz_JobDetails_Namespaces));
    }
}
