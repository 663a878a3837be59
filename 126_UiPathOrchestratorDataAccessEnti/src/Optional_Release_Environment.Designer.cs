namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Optional_Release_Environment : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Optional_Release_Environment));

        string IMigrationMetadata.Id
        {
            get { return "201908191044238_Optional_Release_Environment"; }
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
