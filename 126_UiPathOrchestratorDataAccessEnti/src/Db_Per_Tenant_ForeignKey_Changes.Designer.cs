namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Db_Per_Tenant_ForeignKey_Changes : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Db_Per_Tenant_ForeignKey_Changes));
        
        string IMigrationMetadata.Id {
            get { return "201903151329171_Db_Per_Tenant_ForeignKey_Changes"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
