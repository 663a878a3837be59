namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Add_LastPasswordChangeDate_Update_IsLockoutEnabled_Users : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_LastPasswordChangeDate_Update_IsLockoutEnabled_Users));
        
        string IMigrationMetadata.Id {
            get { return "201711031413550_Add_LastPasswordChangeDate_Update_IsLockoutEnabled_Users"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
