using System;
using System.Data.SqlClient;

namespace UiPath.Orchestrator.DataAccess.Common.Helpers
{
    public static class SqlParameterExtensions
    {
        /// <summary>
        /// A copy of the parameter (name, type, size, direction and value) that another command
        /// can take; a parameter belongs to one command at a time.
        /// </summary>
        public static SqlParameter Clone(this SqlParameter parameter) => (SqlParameter)((ICloneable)parameter).Clone();
    }
}
