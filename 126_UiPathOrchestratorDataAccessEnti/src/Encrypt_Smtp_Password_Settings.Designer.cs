namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Encrypt_Smtp_Password_Settings : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Encrypt_Smtp_Password_Settings));
        
        string IMigrationMetadata.Id {
            get { return "201711281258478_Encrypt_Smtp_Password_Settings"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
