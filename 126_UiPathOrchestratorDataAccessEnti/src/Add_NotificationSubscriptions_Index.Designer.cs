namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Add_NotificationSubscriptions_Index : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_NotificationSubscriptions_Index));
        
        string IMigrationMetadata.Id {
            get { return "201904091412197_Add_NotificationSubscriptions_Index"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
