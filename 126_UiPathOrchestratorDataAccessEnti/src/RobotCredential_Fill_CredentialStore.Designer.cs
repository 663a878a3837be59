namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class RobotCredential_Fill_CredentialStore : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RobotCredential_Fill_CredentialStore));

        string IMigrationMetadata.Id
        {
            get { return "201908192326067_RobotCredential_Fill_CredentialStore"; }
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
