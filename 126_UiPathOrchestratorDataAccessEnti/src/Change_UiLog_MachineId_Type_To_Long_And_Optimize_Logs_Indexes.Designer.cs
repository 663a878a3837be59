namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Change_UiLog_MachineId_Type_To_Long_And_Optimize_Logs_Indexes : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Change_UiLog_MachineId_Type_To_Long_And_Optimize_Logs_Indexes));
        
        string IMigrationMetadata.Id
        {
            get { return "201808081544412_Change_UiLog_MachineId_Type_To_Long_And_Optimize_Logs_Indexes"; }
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
