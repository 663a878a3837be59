namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Update_QueueItemComments_TextLength : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Update_QueueItemComments_TextLength));
        
        string IMigrationMetadata.Id {
            get { return "201709251332349_Update_QueueItemComments_TextLength"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
