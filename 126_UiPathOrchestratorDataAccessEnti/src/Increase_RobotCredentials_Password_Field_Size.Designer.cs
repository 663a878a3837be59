namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Increase_RobotCredentials_Password_Field_Size : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Increase_RobotCredentials_Password_Field_Size));

        string IMigrationMetadata.Id
        {
            get { return "201708171232518_Increase_RobotCredentials_Password_Field_Size"; }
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
