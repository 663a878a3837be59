namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Optional_QueueItemEvent_User : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Optional_QueueItemEvent_User));
        
        string IMigrationMetadata.Id
        {
            get { return "201909110927151_Optional_QueueItemEvent_User"; }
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
