namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Schedules_Stop_Strategy : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Schedules_Stop_Strategy));
        
        string IMigrationMetadata.Id
        {
            get { return "201612151811174_Schedules_Stop_Strategy"; }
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
