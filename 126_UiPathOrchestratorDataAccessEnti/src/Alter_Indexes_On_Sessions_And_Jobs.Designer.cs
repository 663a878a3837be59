using System.CodeDom.Compiler;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Alter_Indexes_On_Sessions_And_Jobs : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Alter_Indexes_On_Sessions_And_Jobs));

        string IMigrationMetadata.Id
        {
            get { return "201908281037272_Alter_Indexes_On_Sessions_And_Jobs"; }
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
