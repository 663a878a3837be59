/*
 * Holds the Insights install choice and its SQL Server settings. Installing means an install is
 * requested and Insights is not already present; it gates the required-field rules and the
 * database check. RequireSqlServerCredentials additionally requires SQL authentication.
 * PerformCustomValidation builds a connection string from the entered values, rejects a database
 * that reports an error or is not empty, and rejects any host and database pair listed in
 * DisallowedDatabases.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Linq;
using UiPath.Bootstrapper.UI.Enums;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Validations;
using UiPath.Common;
using UiPath.Common.Validations;

namespace WellaVan.UI.ViewModels.Orchestrator
{
    public class InsightsSettingsViewModel : BindableBaseValidation
    {
        private const int DatabaseNameMaxLength = 123;
        private bool _install;
        private string _sqlServerHostName;
        private string _sqlServerDatabaseName;
        private SqlServerAuthentication _sqlServerAuthentication;
        private string _sqlServerUsername;
        private string _sqlServerPassword;
        private bool _allowConfigure;
        private bool _isInstalled;

        public bool ValidateDatabaseState { get; set; } = true;

        /// <summary>
        /// Host name and database name pairs that may not be used. They are compared with ordinal,
        /// case-sensitive string equality, so "SQL01" does not match "sql01". The list is empty by
        /// default.
        /// </summary>
        public List<Tuple<string, string>> DisallowedDatabases { get; set; } = new List<Tuple<string, string>>();

        public InsightsSettingsViewModel(IInteractionService interactionService) : base(interactionService)
        {
        }

        public bool Install
        {
            get { return _install; }
            set
            {
                SetProperty(ref _install, value);
                // Installing depends on Install and IsInstalled, so both setters announce it.
                RaisePropertyChanged(nameof(Installing));
            }
        }

        [Display(Name = "SqlServerHostName", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(Installing), true, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string SqlServerHostName
        {
            get { return _sqlServerHostName; }
            set { SetProperty(ref _sqlServerHostName, value); }
        }

        [Display(Name = "DatabaseName", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(Installing), true, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [StringLength(DatabaseNameMaxLength)]
        [UiPath.Bootstrapper.UI.Validations.CommonValidation(CommonValidationType.DatabaseName, true, DependentPropertyName = nameof(Installing), TargetValue = true)]
        public string SqlServerDatabaseName
        {
            get { return _sqlServerDatabaseName; }
            set { SetProperty(ref _sqlServerDatabaseName, value); }
        }

        public SqlServerAuthentication SqlServerAuthentication
        {
            get { return _sqlServerAuthentication; }
            set
            {
                SetProperty(ref _sqlServerAuthentication, value);
                // RequireDatabaseCredentials is announced here and depends only on the
                // authentication mode. The Username and Password rules instead use
                // RequireSqlServerCredentials, which also needs Installing.
                RaisePropertyChanged(nameof(RequireDatabaseCredentials));
            }
        }

        [Display(Name = "Username", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(RequireSqlServerCredentials), true, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string SqlServerUsername
        {
            get { return _sqlServerUsername; }
            set { SetProperty(ref _sqlServerUsername, value); }
        }

        [Display(Name = "Password", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(RequireSqlServerCredentials), true, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string SqlServerPassword
        {
            get { return _sqlServerPassword; }
            set { SetProperty(ref _sqlServerPassword, value); }
        }

        public bool AllowConfigure
        {
            get { return _allowConfigure; }
            set { SetProperty(ref _allowConfigure, value); }
        }

        public bool IsInstalled
        {
            get { return _isInstalled; }
            set
            {
                SetProperty(ref _isInstalled, value);
                RaisePropertyChanged(nameof(Installing));
            }
        }

        public bool Installing => Install && !IsInstalled;

        /// <summary>
        /// Credentials are mandatory only for a new install using ServerAuthentication. For
        /// example, Install true with IsInstalled true gives false, so empty credentials pass.
        /// </summary>
        public bool RequireSqlServerCredentials => Installing && SqlServerAuthentication == SqlServerAuthentication.ServerAuthentication;

        /// <summary>
        /// IntegratedSecurity is on only for WindowsIntegrated, but UserID and Password are copied
        /// in every mode. The string is rebuilt on each read.
        /// </summary>
        public string DatabaseConnectionString => new SqlConnectionStringBuilder
        {
            DataSource = SqlServerHostName,
            InitialCatalog = SqlServerDatabaseName,
            IntegratedSecurity = SqlServerAuthentication == SqlServerAuthentication.WindowsIntegrated,
            UserID = SqlServerUsername,
            Password = SqlServerPassword
        }.ConnectionString;

        public bool RequireDatabaseCredentials => SqlServerAuthentication == SqlServerAuthentication.ServerAuthentication;

        protected override void PerformCustomValidation()
        {
            // Runs only for a new install, when no errors are recorded yet and the database check
            // is enabled.
            if (Install && !IsInstalled && ValidationErrors.Count == 0 && ValidateDatabaseState)
            {
                ExecuteLongOperation(() =>
                {
                    LocalizedString errorMessage = default(LocalizedString);
                    DatabaseState state = new SqlValidator().GetDatabaseState(DatabaseConnectionString, out errorMessage, null);

                    // Unlike the identity server page, any non-empty database is rejected here
                    // with the validator's message.
                    if (state == DatabaseState.Error || state == DatabaseState.NotEmpty)
                    {
                        ValidationErrors.Add(errorMessage.LocalizedValue);
                        return;
                    }

                    // Tuple equality compares both strings, so a host and database pair is
                    // rejected only if that exact pair is listed.
                    if (DisallowedDatabases.Contains(new Tuple<string, string>(SqlServerHostName, SqlServerDatabaseName)))
                    {
                        ValidationErrors.Add(Resources.InsightsDatabaseNameError);
                    }
                }, Resources.WaitForDatabaseValidation);
            }
        }

        /// <summary>
        /// Every SqlServerAuthentication value wrapped in an EnumMember, in Enum.GetValues order,
        /// for display as a list.
        /// </summary>
        public IEnumerable<EnumMember> AllSqlServerAuthentications => Enum.GetValues(typeof(SqlServerAuthentication)).Cast<SqlServerAuthentication>()
            .Select(e => new EnumMember(e));
    }
}
