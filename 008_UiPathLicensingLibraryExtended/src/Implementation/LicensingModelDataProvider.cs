/*
 * Supplies the two identifiers, user and machine, that the loaders send with every license
 * request. The user comes from the tenant configuration when one is given, otherwise from the
 * account running the process, and it is fixed at construction. The machine name is read again on
 * each call.
 */
#nullable enable

using System;
using System.Collections.Generic;

namespace UiPath.Licensing.Library.Extended.Implementation
{
    /// <summary>
    ///     Service that provides the licensing model data structure.
    ///     The licensing model provides the location of installation, i.e. user and local system.
    /// </summary>
    internal class LicensingModelDataProvider : ILicensingModelDataProvider
    {
        private readonly string _userName;

        /// <summary>
        ///     Constructs a LicensingModelDataProvider
        /// </summary>
        /// <param name="tenantConfig">tenant configuration</param>
        public LicensingModelDataProvider(TenantConfig tenantConfig)
        {
            // Only null falls back to the process user; an empty configured name is kept as it is.
            _userName = tenantConfig.UserName ?? Environment.UserName;
        }

        /// <summary>
        ///     Current machine name
        /// </summary>
        internal string SystemName => Environment.MachineName;

        /// <summary>
        /// Builds a new dictionary on every call, so a caller that changes it does not affect later
        /// calls. The keys userId and machineId never change.
        /// </summary>
        public IDictionary<string, string> LicensingModelData()
        {
            return new Dictionary<string, string>
            {
                {"userId", _userName},
                {"machineId", SystemName}
            };
        }
    }
}
