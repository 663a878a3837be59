/*
 * Checks a database name for characters invalid in file names, and classifies a target database as
 * missing, empty, populated or unreachable through an injectable SqlHelper. Each check returns its
 * result together with an out localized message.
 */
using System.IO;
using System.Text.RegularExpressions;
using UiPath.Common.Helpers;
using UiPath.Common.Resources;
using static UiPath.Common.Helpers.SqlHelper;

namespace UiPath.Common.Validations
{
    public class SqlValidator
    {
        /// <summary>
        /// Evaluates to 40.
        /// </summary>
        internal static int MinTimeoutInSeconds { get; } = (int)System.TimeSpan.FromSeconds(40).TotalSeconds;

        private SqlHelper _sqlHelper;
        public SqlValidator()
        {
            _sqlHelper = new SqlHelper();
        }


        /// <summary>
        /// Lets callers supply their own SqlHelper instead of the default new instance.
        /// </summary>
        public SqlValidator(SqlHelper sqlHelper)
        {
            _sqlHelper = sqlHelper;
        }

        /// <summary>
        /// Database name cannot contain invalid file name characters
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool ValidCharactersInDatabaseName(string databaseName, out LocalizedString errorMessage)
        {
            // Every invalid file name character is escaped and placed in one character class, so a
            // single occurrence anywhere fails the name; "my/db" matches '/'. A null name makes
            // Regex.Match throw ArgumentNullException.
            string invalidCharacters = string.Join("", Path.GetInvalidFileNameChars());
            invalidCharacters = Regex.Escape(invalidCharacters);
            string regexPattern = "[" + invalidCharacters + "]";

            Match match = Regex.Match(databaseName, regexPattern);
            if (match.Success)
            {
                errorMessage = Strings.InvalidCharactersInDatabaseName;
                return false;
            }

            errorMessage = LocalizedString.EmptyString;
            return true;
        }


        public DatabaseState GetDatabaseState(string connectionString, out LocalizedString errorMessage, string tableSchema = null)
        {
            errorMessage = LocalizedString.EmptyString;
            try
            {
                // Existence is checked before tables are counted. A count of zero or less means
                // Empty, and any exception from either call becomes Error with
                // SqlServerNotReachable.
                if (!_sqlHelper.DatabaseExists(connectionString))
                {
                    return DatabaseState.Missing;
                }

                if (_sqlHelper.CountTables(connectionString, tableSchema) <= 0)
                {
                    return DatabaseState.Empty;
                }
            }
            catch
            {
                errorMessage = Strings.SqlServerNotReachable;
                return DatabaseState.Error;
            }

            // A populated database still returns a non-empty message, so callers must go by the
            // returned state, not by whether errorMessage is empty.
            errorMessage = Strings.DatabaseAlreadyExists;
            return DatabaseState.NotEmpty;
        }
    }
}
