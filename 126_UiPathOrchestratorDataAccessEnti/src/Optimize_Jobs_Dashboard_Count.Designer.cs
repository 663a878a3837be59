namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Optimize_Jobs_Dashboard_Count : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Optimize_Jobs_Dashboard_Count));
        
        string IMigrationMetadata.Id
        {
            get { return "201702031333124_Optimize_Jobs_Dashboard_Count"; }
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
