namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Add_QueueProcessingRecords_InProgress : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_QueueProcessingRecords_InProgress));

        string IMigrationMetadata.Id
        {
            get { return "201708031140514_Add_QueueProcessingRecords_InProgress"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
