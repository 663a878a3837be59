using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Options;

namespace UiPath.IdentityServer.Authentication.Windows
{
    /// <summary>
    /// Fills in data protection defaults after user configuration, leaving any value set explicitly
    /// untouched.
    /// </summary>
    public class WindowsPostConfigureOptions : IPostConfigureOptions<WindowsOptions>
    {
        private readonly IDataProtectionProvider _dataProtectionProvider;

        /// <summary>
        /// DataProtection for the state value will use this as sub-purpose: 'typeof(<see cref="WindowsHandler"/>).FullName v1'
        /// </summary>
        private const string VersionSubPurposeForDataProtector = "v1";

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsPostConfigureOptions"/> class.
        /// </summary>
        /// <param name="dataProtection">The data protector to use.</param>
        public WindowsPostConfigureOptions(IDataProtectionProvider dataProtection)
        {
            _dataProtectionProvider = dataProtection;
        }
        public void PostConfigure(string name, WindowsOptions options)
        {
            if (options.DataProtectionProvider == null)
            {
                options.DataProtectionProvider = _dataProtectionProvider;
            }

            if (options.StateDataFormat == null)
            {
                // The purpose chain includes the scheme name, so state protected for one Windows
                // scheme cannot be unprotected by another; changing "v1" invalidates state still
                // in flight.
                var dataProtector = options.DataProtectionProvider.CreateProtector(
                    typeof(WindowsHandler).FullName, name, VersionSubPurposeForDataProtector);
                
                options.StateDataFormat = new PropertiesDataFormat(dataProtector);
            }
        }
    }
}
