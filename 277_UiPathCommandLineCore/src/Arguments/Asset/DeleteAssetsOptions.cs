/*
 * Defines the arguments of the asset "delete" verb for the CommandLineParser library. Three
 * positional values, the assets file path, the Orchestrator URL and the tenant, are added to
 * whatever the AuthenticatedOptions base contributes. The Value attributes drive both parsing and
 * the generated help. The custom usage attributes carry the syntax line and the sample command
 * lines that are shown to users.
 */
using CommandLine;
using UiPath.CommandLine.Core.Attributes;

namespace UiPath.CommandLine.Core.Arguments.Asset
{
    // The usage pattern and examples are plain strings, so renaming or adding an option below
    // leaves them unchanged. Edit them together with the properties.
    [Verb("delete", HelpText = "Delete assets from an Orchestrator instance (based on asset name).")]
    [VerbUsagePattern("delete <assets_file> <orchestrator_url> <orchestrator_tenant> [-u <orchestrator_user> -p <orchestrator_pass>] [-t <auth_token> -a <account_name>] [-A <organization_name> -I <application_id> -S <application_secret> --applicationScope <application_scope>] [-o <folder_name>] [-l <language>] [--traceLevel <None|Critical|Error|Warning|Information|Verbose>] [--identityUrl <identity_url>]")]
    [VerbUsageLocalExample(new[] {
        @"delete ""C:\userprofile\assets.csv"" ""https://orchestrator.example/"" ""TenantName"" -u ""orchestratorUsername"" -p ""********"" -o ""FolderName"" --traceLevel ""Information""",
        @"delete ""C:\userprofile\assets.csv"" ""https://orchestrator.example/"" TenantName -I ""00000000-0000-0000-0000-000000000000"" -S ""********"" --applicationScope ""OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring"" --identityUrl ""https://orchestrator.example/identity"" -o ""FolderName"" --traceLevel ""Information""",
        @"delete ""C:\userprofile\assets.csv"" ""https://automation-suite.base.url.com/"" TenantName -A ""organizationName"" -I ""00000000-0000-0000-0000-000000000000"" -S ""********"" --applicationScope ""OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring"" -o ""FolderName"" --traceLevel ""Information""",
        @"delete ""C:\userprofile\assets.csv"" ""https://cloud.uipath.com/"" TenantName -A ""organizationName"" -I ""00000000-0000-0000-0000-000000000000"" -S ""********"" --applicationScope ""OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring"" -o ""FolderName"" --traceLevel ""Information""" })]
    public class DeleteAssetsOptions : AuthenticatedOptions
    {
        // Position 0 is the first bare argument after the verb, and it is required. Only the path
        // string is stored; nothing in this class opens, reads or validates the CSV file.
        [Value(0, MetaName = "Assets File", Required = true, HelpText = @"The file containing the assets to be deleted.

The following is a sample csv file. The column names are required! Only the first column is used but you need to at least have empty columns in place.
name,type,value
asset_1_name,,asset_value # we can have comments
asset_2_name,integer,
asset_3_name,,
asset_4_name,credential,username:password
")]
        public string AssetsFile { get; set; }

        // Overridden so the inherited URL becomes required positional value 1. A missing URL is
        // then a parse error rather than an absent named option.
        [Value(1, MetaName = "Orchestrator URL", Required = true, HelpText = "The URL of the Orchestrator instance.")]
        public override string OrchestratorUrl { get; set; }

        // Position 2 is optional, so a command that gives only the file and the URL still parses,
        // and this property is left null.
        [Value(2, MetaName = "Orchestrator Tenant", Required = false, HelpText = "The tenant of the Orchestrator instance.")]
        public override string OrchestratorTenant { get; set; }
    }
}
