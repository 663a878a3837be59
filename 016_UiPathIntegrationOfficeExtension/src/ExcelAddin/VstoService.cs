/*
 * Detects the VSTO runtime by reading the Version value under four local-machine registry keys
 * through the injected registry, tracing each key found and each version read. Keys are tried in
 * order: the native paths first, then the Wow6432Node ones, each trying v4R before v4. The first
 * version at or above the threshold returns true. False is returned only after all four keys fail.
 */
namespace UiPath.Integration.OfficeExtensions.ExcelAddin
{
    using UiPath.Integration.OfficeExtensions.Utils;

    internal class VstoService : IVstoService
    {
        readonly ILogWriter _logWriter;
        readonly IRegistry _registry;

        public VstoService( ILogWriter logWriter, IRegistry registry )
        {
            _logWriter = logWriter;
            _registry = registry;
        }

        public bool CheckVstoRuntime()
        {
            const string regSubKeyStd = @"SOFTWARE\Microsoft\VSTO Runtime Setup\v4R";
            const string regSubKeyCompatibility0 = @"SOFTWARE\Microsoft\VSTO Runtime Setup\v4";
            const string regSubKeyStdWow = @"SOFTWARE\Wow6432Node\Microsoft\VSTO Runtime Setup\v4R";
            const string regSubKeyCompatibilityWow = @"SOFTWARE\Wow6432Node\Microsoft\VSTO Runtime Setup\v4";

            // A missing key is skipped. A key whose Version is missing, not a string, or too low
            // also moves on to the next path.
            var regPaths = new [] { regSubKeyStd, regSubKeyCompatibility0, regSubKeyStdWow, regSubKeyCompatibilityWow };
            foreach ( var regPath in regPaths ) 
            {
                IRegistryKey regKey = _registry.LocalMachine.OpenSubKey( regPath );
                if ( regKey == null ) 
                {
                    continue;
                }

                _logWriter.Trace( "Found VSTO registry key " + regPath );
                const string regValueName = "Version";
                var strRuntimeVersion = regKey.GetValue( regValueName ) as string;
                _logWriter.Trace( "VSTO runtime version is " + strRuntimeVersion );
                // The comparison is on text: "10.0.60828" passes because '6' sorts after '5' at
                // the first differing character.
                if ( strRuntimeVersion != null && strRuntimeVersion.CompareTo( "10.0.50325" ) >= 0 ) 
                {
                    return true;
                }
            }

            return false;
        }
    }
}
