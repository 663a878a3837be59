using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Common.Validations;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Enums;
using UiPath.Bootstrapper.UI.Validations;

namespace WellaVan.UI.ViewModels.Orchestrator
{
    /// <summary>
    /// Model used in the Settings page of the installer
    /// </summary>
    public class TestAutomationSettingsViewModel : BindableBaseValidation
    {
        /// <summary>
        /// Upper bound for SqlServerDatabaseName enforced by the StringLength attribute.
        /// </summary>
        private const int DatabaseNameMaxLength = 123;
        /// <summary>
        /// Schema passed to the database state check, so only tables under this schema decide
        /// whether the database already holds data.
        /// </summary>
        private const string TestAutmationTableSchema = "ta";

        private bool _install;
        private string _sqlServerDatabaseName;
        private string _sqlServerHostName;
        private SqlServerAuthentication sqlServerAuthentication;
        private string _sqlServerUsername;
        private string _sqlServerPassword;
        private bool _allowConfigure;
        private bool _isInstalled;

        /// <summary>
        /// Indicates whether the database state validation (controlled by <see cref="TestAutomationSettingsViewModel.PerformCustomValidation"/>) should be executed.
        /// </summary>
        public bool ValidateDatabaseState { get; set; } = true;

        /// <summary>
        /// Constructor of Test Automation Settings View Model class
        /// </summary>
        /// <param name="interactionService">the object that provides implementation for certain methods in running installers</param>
        public TestAutomationSettingsViewModel(IInteractionService interactionService) : base(interactionService)
        {
        }

        /// <summary>
        /// Indicate whether the user wants to install a Test Manager or not
        /// </summary>
        /// <remarks>propfull</remarks>
        public bool Install
        {
            get
            {
                return this._install;
            }

            set
            {
                this.SetProperty(ref this._install, value, "Install");
                // Installing depends on Install, so views bound to it and the conditional Required
                // rules must be told when it changes.
                this.RaisePropertyChanged(nameof(Installing));
            }
        }

        /// <summary>
        /// The name of the SQL Server host used in the communication with the installation. 
        /// This can be the physical IP address or the network name of the computer that is running SQL Server
        /// </summary>
        /// <remarks>propfull</remarks>
        [Display(Name = "HostName", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(Installing), true, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string SqlServerHostName
        {
            get
            {
                return this._sqlServerHostName;
            }

            set
            {
                this.SetProperty(ref this._sqlServerHostName, value, "SqlServerHostName");
            }
        }

        /// <summary>
        /// The database name used in the communication with the SQL Server service
        /// </summary>
        /// <remarks>propfull</remarks>
        [Display(Name = "DatabaseName", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(Installing), true, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [StringLength(DatabaseNameMaxLength)]
        [CommonValidation(CommonValidationType.DatabaseName, true, DependentPropertyName = nameof(Installing), TargetValue = true)]
        public string SqlServerDatabaseName
        {
            get
            {
                return this._sqlServerDatabaseName;
            }

            set
            {
                this.SetProperty(ref this._sqlServerDatabaseName, value, "SqlServerDatabaseName");
            }
        }

        /// <summary>
        /// Indicates the way of authentication in SQL Server - Windows Authentication or SQL Server Authentication.
        /// </summary>
        public SqlServerAuthentication SqlServerAuthentication
        {
            get
            {
                return this.sqlServerAuthentication;
            }

            set
            {
                this.SetProperty(ref this.sqlServerAuthentication, value, "SqlServerAuthentication");
                // RequireDatabaseCredentials depends on the authentication kind, so the credential
                // fields' visibility refreshes here.
                this.RaisePropertyChanged(nameof(this.RequireDatabaseCredentials));
            }
        }

        /// <summary>
        /// The username used in the SQL Server Authentication
        /// </summary>
        /// <remarks>propfull</remarks>
        [Display(Name = "Username", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(ValidateDatabaseCredentials), true, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string SqlServerUsername
        {
            get
            {
                return this._sqlServerUsername;
            }

            set
            {
                this.SetProperty(ref this._sqlServerUsername, value, "SqlServerUsername");
            }
        }

        /// <summary>
        /// The password used in the SQL Server Authentication
        /// </summary>
        /// <remarks>propfull</remarks>
        [Display(Name = "Password", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(ValidateDatabaseCredentials), true, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string SqlServerPassword
        {
            get
            {
                return this._sqlServerPassword;
            }

            set
            {
                this.SetProperty(ref this._sqlServerPassword, value, "SqlServerPassword");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Orchestrator is configurable from the UI
        /// </summary>
        public bool AllowConfigure
        {
            get
            {
                return this._allowConfigure;
            }
            set
            {
                
                this.SetProperty(ref this._allowConfigure, value, "AllowConfigure");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the name of the database used by the Installed Orchestrator
        /// </summary>
        public string OrchestratorDatabaseName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a Test Manager is already installed on the server
        /// </summary>
        public bool IsInstalled
        {
            get
            {
                return this._isInstalled;
            }
            set
            {
                this.SetProperty(ref this._isInstalled, value, "IsInstalled");
                // Installing also depends on IsInstalled; an existing install turns Installing off
                // and with it the database checks.
                this.RaisePropertyChanged(nameof(Installing));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the setup will install a new product or not
        /// </summary>
        public bool Installing => this.Install && !IsInstalled;

        /// <summary>
        /// Gets a value indicating whether the database credentials are required to be provided
        /// </summary>
        public bool RequireDatabaseCredentials => this.SqlServerAuthentication == SqlServerAuthentication.ServerAuthentication;

        /// <summary>
        /// Gets a value indicating whether the database credentials are required to be validated (database creation or database credentials changes will trigger validation).
        /// </summary>
        public bool ValidateDatabaseCredentials => (this.Installing) && this.SqlServerAuthentication == SqlServerAuthentication.ServerAuthentication;

        /// <summary>
        /// Gets the database connection string used by the Orchestrator
        /// </summary>
        public string DatabaseConnectionString => new SqlConnectionStringBuilder
        {
            DataSource = this.SqlServerHostName,
            InitialCatalog = this.SqlServerDatabaseName,
            IntegratedSecurity = this.SqlServerAuthentication == SqlServerAuthentication.WindowsIntegrated,
            UserID = this.SqlServerUsername,
            Password = this.SqlServerPassword
        }.ConnectionString;

        /// <summary>
        /// A method that runs custom validations on input fields.
        /// </summary>
        protected override void PerformCustomValidation()
        {
            // The database check only runs when a new install is planned, every field rule passed
            // and ValidateDatabaseState is on, so no connection is tried with missing or invalid
            // values.
            if (Installing && ValidationErrors.Count == 0 && ValidateDatabaseState)
            {
                // The check opens a database connection and may be slow, so it runs as a long
                // operation with a waiting message.
                this.ExecuteLongOperation(
                    () =>
                    {
                        UiPath.Common.LocalizedString getDatabaseStateError = null;
                        DatabaseState databaseState = new SqlValidator().GetDatabaseState(this.DatabaseConnectionString, out getDatabaseStateError, TestAutmationTableSchema);
                        switch (databaseState)
                        {
                            // An empty database is the expected case and adds neither an error nor
                            // a warning.
                            case DatabaseState.Missing:
                            case DatabaseState.Empty:
                                break;
                            // Existing data only adds a warning, which the user may choose to
                            // ignore, followed by the ignore-choice text after a blank gap.
                            case DatabaseState.NotEmpty:
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine(getDatabaseStateError.LocalizedValue);
                                sb.AppendLine(Environment.NewLine);
                                sb.Append(Resources.WarningsIgnoreChoice);
                                this.ValidationWarnings.Add(sb.ToString());
                                break;
                            // Every other state, including connection failures, adds a blocking
                            // validation error with the message returned by the check.
                            default:
                                this.ValidationErrors.Add(getDatabaseStateError.LocalizedValue);
                                break;
                        }
                    },
                    Resources.WaitForDatabaseValidation);
            }
        }

        /// <summary>
        /// Gets a list of all SQL Server authentications.
        /// </summary>
        public IEnumerable<EnumMember> AllSqlServerAuthentications => Enum.GetValues(typeof(SqlServerAuthentication)).Cast<SqlServerAuthentication>().Select(e => new EnumMember(e));
    }
}
