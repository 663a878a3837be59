namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Add_Unique_IV_To_Existing_Passwords : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_Unique_IV_To_Existing_Passwords));
        
        string IMigrationMetadata.Id {
            get { return "201709051333276_Add_Unique_IV_To_Existing_Passwords"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
