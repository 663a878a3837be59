/*
 * Holds SQL Server connection settings for a form and validates them. Attribute rules cover the
 * fields, with Username and Password required only under ServerAuthentication.
 * DatabaseConnectionString assembles the current values into a connection string. When
 * ValidationErrors is still empty and ValidateDatabaseState is true, the custom validation hook
 * asks SqlValidator for the database state inside ExecuteLongOperation and reports only the Error
 * state.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using UiPath.Bootstrapper.UI.Enums;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Common;
using UiPath.Common.Validations;
using System.ComponentModel.DataAnnotations;
using UiPath.Bootstrapper.UI.Validations;

namespace WellaVan.UI.ViewModels.Orchestrator
{
    public class SqlServerSettingsViewModel : BindableBaseValidation
    {
        /// <summary>
        /// Upper bound for DatabaseName, applied through the StringLength rule: 123 characters pass
        /// and 124 fail.
        /// </summary>
        private const int DatabaseNameMaxLength = 123;

        public SqlServerSettingsViewModel(IInteractionService interactionService) : base(interactionService)
        {
            // Database checking is on by default, and callers can turn it off to skip the
            // connection attempt.
            ValidateDatabaseState = true;
        }

        private string _hostName;
        [Display(Name = "HostName", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string HostName
        {
            get { return _hostName; }
            set { SetProperty(ref _hostName, value); }
        }

        private string _databaseName;
        [Display(Name = "DatabaseName", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [StringLength(DatabaseNameMaxLength)]
        [CommonValidation(CommonValidationType.DatabaseName)]
        public string DatabaseName
        {
            get { return _databaseName; }
            set { SetProperty(ref _databaseName, value); }
        }

        private SqlServerAuthentication _authentication;
        public SqlServerAuthentication Authentication
        {
            get { return _authentication; }
            set
            {
                SetProperty(ref _authentication, value);
                // RequireDatabaseCredentials is derived from Authentication, so its change is
                // raised here.
                RaisePropertyChanged(nameof(RequireDatabaseCredentials));
            }
        }

        private string _username;
        [Display(Name = "Username", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(Authentication), SqlServerAuthentication.ServerAuthentication,
           ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string Username
        {
            get { return _username; }
            set { SetProperty(ref _username, value); }
        }

        private string _password;
        [Display(Name = "Password", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(Authentication), SqlServerAuthentication.ServerAuthentication,
            ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        /// <summary>
        /// Built fresh on every read, so it reflects the current field values. Integrated Security
        /// is true only for WindowsIntegrated, yet UserID and Password are copied in for every
        /// mode. For example, HostName "sql01" and DatabaseName "Orch" give Data Source=sql01 and
        /// Initial Catalog=Orch.
        /// </summary>
        public string DatabaseConnectionString
        {
            get
            {
                var sb = new SqlConnectionStringBuilder
                {
                    DataSource = HostName,
                    InitialCatalog = DatabaseName,
                    IntegratedSecurity = Authentication == SqlServerAuthentication.WindowsIntegrated,
                    UserID = Username,
                    Password = Password,
                };

                return sb.ConnectionString;
            }
        }

        /// <summary>
        /// When set to true the custom validation will try to connect to the database and discover it's state.
        /// </summary>
        public bool ValidateDatabaseState { get; set; }

        public bool RequireDatabaseCredentials { get { return Authentication == SqlServerAuthentication.ServerAuthentication; } }

        public IEnumerable<EnumMember> AllSqlServerAuthentications
        {
            get
            {
                return Enum.GetValues(typeof(SqlServerAuthentication))
                    .Cast<SqlServerAuthentication>()
                    .Select(e => new EnumMember(e));
            }
        }

        protected override void PerformCustomValidation()
        {
            // Any existing error skips the connection attempt, so the database is contacted only
            // when the error list is still empty and the flag allows it.
            if (ValidationErrors.Count == 0 && ValidateDatabaseState)
            {
                ExecuteLongOperation(DoDatabaseValidation, Resources.WaitForDatabaseValidation);
            }
        }

        private void DoDatabaseValidation()
        {
            var dbValidator = new SqlValidator();
            // The second result from GetDatabaseState is discarded, and only the returned state is
            // used.
            var databaseState = dbValidator.GetDatabaseState(DatabaseConnectionString, out _);

            // Any state other than Error counts as passing. A failure adds the general
            // SqlConnectionError message rather than any detail from the validator.
            if (databaseState == DatabaseState.Error)
            {
                ValidationErrors.Add(Resources.SqlConnectionError);
            }
        }
    }
}
