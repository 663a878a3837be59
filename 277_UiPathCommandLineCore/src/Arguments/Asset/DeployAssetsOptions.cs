/*
 * Declares the command-line options for the deploy verb, which sends assets listed in a CSV file
 * to an Orchestrator instance. The CommandLine library binds three positional values, the assets
 * file, the URL and the tenant, at indexes 0, 1 and 2. Everything else, such as credentials,
 * folder and trace level, comes from the AuthenticatedOptions base class.
 */
using CommandLine;
using UiPath.CommandLine.Core.Attributes;

namespace UiPath.CommandLine.Core.Arguments.Asset;

// The usage pattern offers three credential groups: user and password, token with account name, or
// organization with application id, secret and scope. The examples mask every secret with
// asterisks.
[Verb("deploy", HelpText = "Deploy assets to an Orchestrator instance.")]
[VerbUsagePattern(
    "deploy <assets_file> <orchestrator_url> <orchestrator_tenant> " + 
           "[-u <orchestrator_user> -p <orchestrator_pass>] " +
           "[-t <auth_token> -a <account_name>] " + 
           "[-A <organization_name> -I <application_id> -S <application_secret> " +
           "--applicationScope <application_scope>] " + 
           "[-o <folder_name>] [-l <language>] " +
           "[--traceLevel <None|Critical|Error|Warning|Information|Verbose>] " +
           "[--identityUrl <identity_url>]"
)]
[VerbUsageLocalExample(
    "deploy \"C:\\userprofile\\assets.csv\" \"https://orchestrator.example/\" \"TenantName\" -u \"orchestratorUsername\" -p \"********\" -o \"FolderName\" --traceLevel \"Information\""
    ,
    "deploy \"C:\\userprofile\\assets.csv\" \"https://orchestrator.example/\" \"TenantName\" -I \"00000000-0000-0000-0000-000000000000\" -S \"********\" --applicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" --identityUrl \"https://orchestrator.example/identity\" -o \"FolderName\" --traceLevel \"Information\""
    ,
    "deploy \"C:\\userprofile\\assets.csv\" \"https://automation-suite.base.url.com/\" \"TenantName\" -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000000\" -S \"********\" --applicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" -o \"FolderName\" --traceLevel \"Information\""
    ,
    "deploy \"C:\\userprofile\\assets.csv\" \"https://cloud.uipath.com/\" \"TenantName\" -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000000\" -S \"********\" --applicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" -o \"FolderName\" --traceLevel \"Information\""
)]
public class DeployAssetsOptions: AuthenticatedOptions
{
    // Required, so parsing fails when it is missing. In this verbatim string a doubled quote
    // prints as one, so the credential sample reads "username::password", with the user and
    // password joined by two colons.
    [Value(0, MetaName = "Assets File", Required = true, HelpText = @"The file containing assets to be deployed in CSV format name,type,value.

The following is a sample csv file. The column names are required!
name,type,value,description
asset_1_name,text,asset_value # we can have comments,asset_1_description
asset_2_name,integer,123,asset_2_description
asset_3_name,boolean,false,asset_3_description
asset_4_name,credential,""username::password"",asset_4_description
")]
    public string AssetsFile { get; set; }

    // Overrides the inherited property to bind the URL to the second positional value and make it
    // required.
    [Value(1, MetaName = "Orchestrator URL", Required = true, HelpText = "The URL of the Orchestrator instance.")]
    public override string OrchestratorUrl { get; set; }
    // Not required, so a command may give only the file and the URL and leave the tenant unset.
    [Value(2, MetaName = "Orchestrator Tenant", Required = false, HelpText = "The tenant of the Orchestrator instance.")]
    public override string OrchestratorTenant { get; set; }
}
