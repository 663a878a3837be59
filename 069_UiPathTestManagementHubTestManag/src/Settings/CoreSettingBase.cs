/*
 * Base for setting objects, where each subclass states its allowed scopes and read-only flag, and
 * EncryptedSettings lists the properties marked with EncryptedSettingAttribute.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Settings
{
    public abstract class CoreSettingBase
    {
        private IList<PropertyInfo> _encryptedSettings;

        public abstract Enums.SettingScope[] GetAllowedScopes();

        [JsonIgnore]
        public abstract bool IsReadOnly { get; }

        /// <summary>
        /// Reflects on the runtime type once per instance, then returns the cached list.
        /// </summary>
        public IList<PropertyInfo> EncryptedSettings() =>
            _encryptedSettings ??= GetType().GetProperties().Where(p => p.IsDefined(typeof(EncryptedSettingAttribute), false)).ToList();
    }
}
