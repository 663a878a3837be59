namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Schedules_Change_Internal_Format : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Schedules_Change_Internal_Format));
        
        string IMigrationMetadata.Id
        {
            get { return "201702201327349_Schedules_Change_Internal_Format"; }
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
