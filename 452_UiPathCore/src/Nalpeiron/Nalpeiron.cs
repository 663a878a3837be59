/*
 * Builds the XML configuration that the native licensing library is opened with, and wraps that
 * library in one object serving both licensing and usage analytics. NalpeironConfiguration takes
 * its settings from a caller's file, else a file beside the assembly, else defaults. It then
 * expands and creates the configured folders, fills the proxy from the current user's Windows
 * settings and serializes the result. NalpeironProvider.Initialize opens and validates the library
 * once with that string. The other members call straight into NalpeironWrapper, converting strings
 * to UTF-8 bytes, casting returned integers to ErrorCode or status enums, and copying then freeing
 * any string the library allocates.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UiPath.Core.Analytics;
using UiPath.Core.Licensing;

namespace UiPath.Core.Nalpeiron
{
  #region Configuration

  /// <summary>
  /// XML shape of the library's configuration. XmlRoot fixes the root element name, and reading and
  /// writing go through the IXmlSerializable members below rather than the XmlElement attributes.
  /// </summary>
  [XmlRoot("SHAFERXMLParams", Namespace = "")]
  public class NalpeironConfiguration : IXmlSerializable
  {
    /// <summary>
    /// UiPath working folder ProgramData\UiPath\License
    /// </summary>
    private const string UIPATH_FOLDER = @"UiPath\License";

    /// <summary>
    /// Where can we search of custom config if customer part
    /// </summary>
    private const string LICENSE_CONFIG = @"UiPath\License.config";

    /// <summary>
    /// Native structure to get proxy auto-detect (Internet Explorer info)
    /// </summary>
    private struct WINHTTP_CURRENT_USER_IE_PROXY_CONFIG
    {
      [MarshalAs(UnmanagedType.Bool)]
      public bool AutoDetect;

      /// <summary>
      /// These strings are marshaled as wide-character pointers that the native call fills in; only
      /// Proxy is read below.
      /// </summary>
      [MarshalAs(UnmanagedType.LPWStr)]
      public string AutoConfigUrl;

      [MarshalAs(UnmanagedType.LPWStr)]
      public string Proxy;

      [MarshalAs(UnmanagedType.LPWStr)]
      public string ProxyBypass;
    }

    /// <summary>
    /// Native function that get proxy auto-detect (Internet Explorer info)
    /// </summary>
    [DllImport("winhttp.dll", SetLastError = true)]
    private static extern bool WinHttpGetIEProxyConfigForCurrentUser(ref WINHTTP_CURRENT_USER_IE_PROXY_CONFIG pProxyConfig);

    [XmlElement("NSAEnabled")]
    public int NSAEnabled { get; set; }

    [XmlElement("NSLEnabled")]
    public int NSLEnabled { get; set; }

    [XmlElement("SecurityValue")]
    public int SecurityValue { get; set; }

    [XmlElement("OfflineMode")]
    public int OfflineMode { get; set; }

    [XmlElement("WorkDir")]
    public string WorkDir { get; set; }

    [XmlElement("LicDir")]
    public string LicDir { get; set; }

    [XmlElement("LogLevel")]
    public int LogLevel { get; set; }

    [XmlElement("LogQLen")]
    public int LogQLen { get; set; }

    [XmlElement("CacheQlen")]
    public int CacheQlen { get; set; }

    [XmlElement("SoapThreadsMin")]
    public int SoapThreadsMin { get; set; }

    [XmlElement("SoapThreadsMax")]
    public int SoapThreadsMax { get; set; }

    [XmlElement("ProxyIP")]
    public string ProxyIP { get; set; }

    [XmlElement("ProxyPort")]
    public string ProxyPort { get; set; }

    [XmlElement("ProxyUsername")]
    public string ProxyUsername { get; set; }

    [XmlElement("ProxyPassword")]
    public string ProxyPassword { get; set; }

    [XmlElement("DaemonIP")]
    public string DaemonIP { get; set; }

    [XmlElement("DaemonPort")]
    public string DaemonPort { get; set; }

    [XmlElement("DaemonUsername")]
    public string DaemonUsername { get; set; }

    [XmlElement("DaemonPass")]
    public string DaemonPass { get; set; }

    [XmlElement("WorkGroup")]
    public string WorkGroup { get; set; }

    [XmlElement("MaxLogSize")]
    public int MaxLogSize { get; set; }

    /// <summary>
    /// Neither ReadXml nor WriteXml touches ConfigFile, so it never appears in the configuration
    /// string.
    /// </summary>
    [XmlIgnore]
    public string ConfigFile { get; set; }

    /// <summary>
    /// Set once by the static constructor to UIPATH_FOLDER under the common application data
    /// folder. If that lookup throws it stays null, which leaves WorkDir and LicDir null in default
    /// configurations and makes ClearFiles refuse to run.
    /// </summary>
    internal static string DefaultWorkingFolder { get; set; }

    static NalpeironConfiguration()
    {
      try
      {
        DefaultWorkingFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), UIPATH_FOLDER);
      }
      catch
      {
        //silently ignore
      }
    }

    #region Serialization

    /// <summary>
    /// FromFile relies on these defaults: any element missing from a file keeps the value set here.
    /// ProxyIP, ProxyPort and the other strings start null, which lets GetConfigurationString tell
    /// an absent proxy from a configured one.
    /// </summary>
    private NalpeironConfiguration()
    {
      //initialize to default values
      NSAEnabled = 1;
      NSLEnabled = 1;
      SecurityValue = 15;
      OfflineMode = 0;
      WorkDir = DefaultWorkingFolder;
      LicDir = DefaultWorkingFolder;
      LogLevel = 0;
      LogQLen = 300;
      CacheQlen = 25;  
      SoapThreadsMin = 10;
      SoapThreadsMax = 10;
      MaxLogSize = 0;
    }

    /// <summary>
    /// Retrieve a configuration string. First parameter is a custom configuration file (if assigned).
    /// As second option it will search the executing directory for the custom config file (3rd party client).
    /// And finally, it will return a default config string (if previous options fail).
    /// UiPath working dir assigned as working and license dir (logs, journey, cache, lease).
    /// </summary>
    /// <param name="customConfigFile"></param>
    /// <returns></returns>
    public static string GetConfigurationString(string customConfigFile)
    {
      // A null or blank customConfigFile makes FromFile return null at once. An unreadable or
      // malformed file is logged and also yields null, so each source falls through to the next.
      NalpeironConfiguration configuration = FromFile(customConfigFile);

      if (configuration == null)
      {
        // Second source: LICENSE_CONFIG resolved against the folder that holds this assembly.
        configuration = FromFile(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), LICENSE_CONFIG));
      }

      if (configuration == null)
      {
        // Last resort: the defaults from the private constructor.
        configuration = new NalpeironConfiguration();
      }

      try
      {
        // usually UiPath working folder
        if (configuration.WorkDir != null)
        {
          // Expansion runs before CreateDirectory so a value such as %ProgramData%\Lic becomes a
          // real path. CreateDirectory does nothing when the folder already exists.
          configuration.WorkDir = Environment.ExpandEnvironmentVariables(configuration.WorkDir);
          Directory.CreateDirectory(configuration.WorkDir);
          SetupPermissionsForEveryone(configuration.WorkDir);
        }

        // same as working folder
        if (configuration.LicDir != null)
        {
          configuration.LicDir = Environment.ExpandEnvironmentVariables(configuration.LicDir);
          Directory.CreateDirectory(configuration.LicDir);
          SetupPermissionsForEveryone(configuration.LicDir);
        }
      }
      catch (Exception ex)
      {
        // A folder failure is only traced. The configuration is still serialized with whatever
        // paths were set, so opening the library goes ahead and can report its own error.
        Trace.TraceError("Error validating folder path: {0}", ex.ToString());
      }

      // auto assign the proxy settings if they are not set
      if (configuration.ProxyIP == null && configuration.ProxyPort == null)
      {
        // Auto-detection runs only when neither proxy value came from a file; if just one was
        // given, both are kept as read.
        configuration.AutodetectProxySettings();
      }
      return Serialize(configuration);
    }

    /// <summary>
    /// Adds an allow rule for the world SID covering read, write, delete and attribute rights,
    /// inherited by subfolders and files. Failures are swallowed so that folder setup never stops
    /// configuration.
    /// </summary>
    private static void SetupPermissionsForEveryone(string folder)
    {
      try
      {
        // set the folder permissions to be for everyone
        DirectorySecurity security = Directory.GetAccessControl(folder);
        SecurityIdentifier everyoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
        security.AddAccessRule(new FileSystemAccessRule(everyoneSid,
          FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes
          | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes |
          FileSystemRights.Delete | FileSystemRights.ReadPermissions | FileSystemRights.Synchronize,
          InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
        Directory.SetAccessControl(folder, security);
      }
      catch
      {
        //silently suppress permission change errors
      }
    }

    /// <summary>
    /// Update the current configuration with the current proxy settings (if available)
    /// </summary>
    private void AutodetectProxySettings()
    {
      // Clears the proxy first. If the Windows query fails or finds no usable HTTP entry, both
      // values stay null and WriteXml omits them.
      ProxyIP = null;
      ProxyPort = null;
      WINHTTP_CURRENT_USER_IE_PROXY_CONFIG ieProxyConfig = new WINHTTP_CURRENT_USER_IE_PROXY_CONFIG();
      if (WinHttpGetIEProxyConfigForCurrentUser(ref ieProxyConfig) && !string.IsNullOrEmpty(ieProxyConfig.Proxy))
      {
        string proxyIp = string.Empty;
        string proxyPort = string.Empty;
        string[] parts = null;
        // The proxy list may hold several entries separated by whitespace or semicolons, and only
        // the first entry usable for HTTP is taken. Example: "https=a:443;http=b:8080" skips the
        // https entry and keeps "b:8080".
        foreach (string proxyIpPort in ieProxyConfig.Proxy.Split("\t\r\n ;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
        {
          parts = proxyIpPort.Split(new char[] { '=' });
          string value = parts[0];
          // An entry with a protocol= prefix is used only when that protocol is http, compared
          // case-insensitively. An entry without '=' applies to every protocol and is taken as it
          // stands.
          if (2 == parts.Length)
          {
            if (string.Compare(parts[0], "http", true) != 0)
            {
              continue; //ignore non-http proxies
            }
            value = parts[1];
          }
          parts = value.Split(new string[] { "://" }, StringSplitOptions.RemoveEmptyEntries);
          if (parts.Length > 1)
          {
            value = parts[1];
          }
          proxyIp = value;
          break;
        }
        // Splits host from port: "b:8080" gives host b and port 8080. An entry with no colon
        // leaves the port empty, and WriteXml then leaves it out.
        parts = proxyIp.Split(new char[] { ':' });
        if (parts.Length > 1)
        {
          proxyIp = parts[0];
          proxyPort = parts[1];
        }

        // proxyIp is still empty when every entry named another protocol; in that case nothing is
        // assigned.
        if (!string.IsNullOrEmpty(proxyIp))
        {
          //update our configuration
          ProxyIP = proxyIp;
          ProxyPort = proxyPort;
        }
      }
    }

    /// <summary>
    /// Serialize a configuration to string
    /// </summary>
    /// <param name="configuration"></param>
    /// <returns></returns>
    private static string Serialize(NalpeironConfiguration configuration)
    {
      string configurationAsXml = string.Empty;
      // Mapping the empty prefix to the empty namespace keeps the serializer from adding xsi and
      // xsd declarations to the root.
      XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
      ns.Add("", "");
      // Because the type implements IXmlSerializable, the serializer writes the root from XmlRoot
      // and takes the child elements from WriteXml.
      XmlSerializer serializer = new XmlSerializer(configuration.GetType());
      using (StringWriter stringWriter = new StringWriter())
      {
        // The result carries no XML declaration, only the root element and its children.
        XmlWriterSettings settings = new XmlWriterSettings()
        {
          Encoding = Encoding.UTF8,
          OmitXmlDeclaration = true
        };
        using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, settings))
        {
          serializer.Serialize(xmlWriter, configuration, ns);
          configurationAsXml = stringWriter.ToString();
        }
      }
      return configurationAsXml;
    }

    /// <summary>
    /// Create a configuration from file
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    private static NalpeironConfiguration FromFile(string file)
    {
      try
      {
        // A blank path skips straight to returning null without logging anything.
        if (!string.IsNullOrWhiteSpace(file))
        {
          XmlSerializer serializer = new XmlSerializer(typeof(NalpeironConfiguration));
          using (XmlReader reader = XmlReader.Create(file))
          {
            // The serializer creates the object through the parameterless constructor and then
            // calls ReadXml, so defaults survive for absent elements.
            return (NalpeironConfiguration)serializer.Deserialize(reader);
          }
        }
      }
      catch (Exception ex)
      {
        // Covers missing files, malformed XML and the errors rethrown by ReadXmlInt and
        // ReadXmlString; all of them reach the caller as null.
        Trace.TraceError("Error loading config file: {0}", ex.ToString());
      }
      return null;
    }

    #endregion Serialization

    #region IXmlSerializable implementation

    public XmlSchema GetSchema()
    {
      // No schema is published for this format.
      return null;
    }

    public void ReadXml(XmlReader reader)
    {
      // Reads to the end of the stream instead of stopping at the root's end element. It therefore
      // expects a reader that covers only this document, as FromFile supplies.
      while (!reader.EOF)
      {
        if (reader.NodeType == XmlNodeType.Element)
        {
          // Element names match case-insensitively, so <workdir> and <WorkDir> both set WorkDir.
          switch (reader.Name.ToLower())
          {
            case "nsaenabled":
              NSAEnabled = ReadXmlInt(reader);
              break;

            case "nslenabled":
              NSLEnabled = ReadXmlInt(reader);
              break;

            case "securityvalue":
              SecurityValue = ReadXmlInt(reader);
              break;

            case "offlinemode":
              OfflineMode = ReadXmlInt(reader);
              break;

            case "workdir":
              WorkDir = ReadXmlString(reader);
              break;

            case "licdir":
              LicDir = ReadXmlString(reader);
              break;

            case "loglevel":
              LogLevel = ReadXmlInt(reader);
              break;

            case "logqlen":
              LogQLen = ReadXmlInt(reader);
              break;

            case "cacheqlen":
              CacheQlen = ReadXmlInt(reader);
              break;

            case "soapthreadsmin":
              SoapThreadsMin = ReadXmlInt(reader);
              break;

            case "soapthreadsmax":
              SoapThreadsMax = ReadXmlInt(reader);
              break;

            case "proxyip":
              ProxyIP = ReadXmlString(reader);
              break;

            case "proxyport":
              ProxyPort = ReadXmlString(reader);
              break;

            case "proxyusername":
              ProxyUsername = ReadXmlString(reader);
              break;

            case "proxypassword":
              ProxyPassword = ReadXmlString(reader);
              break;

            case "daemonip":
              DaemonIP = ReadXmlString(reader);
              break;

            case "daemonport":
              DaemonPort = ReadXmlString(reader);
              break;

            case "daemonusername":
              DaemonUsername = ReadXmlString(reader);
              break;

            case "daemonpass":
              DaemonPass = ReadXmlString(reader);
              break;

            case "workgroup":
              WorkGroup = ReadXmlString(reader);
              break;

            case "maxlogsize":
              MaxLogSize = ReadXmlInt(reader);
              break;

            default:
              // Unknown elements, the root among them, are stepped into rather than skipped. Known
              // elements nested anywhere below them are therefore still read.
              reader.Read(); //move to next element
              break;
          }
        }
        else
        {
          // Text, whitespace and end tags are passed over one node at a time.
          reader.Read(); //move to next element
        }
      }
    }

    /// <summary>
    /// ReadElementContentAsString consumes the whole element and leaves the reader on the next
    /// node, so the loop does not call Read again after a match. A value such as "ten", or an empty
    /// element, makes int.Parse throw. The error is logged with the name captured before reading
    /// and then rethrown, so FromFile returns null.
    /// </summary>
    private int ReadXmlInt(XmlReader reader)
    {
      string name = reader.Name;
      try
      {
        return int.Parse(reader.ReadElementContentAsString());
      }
      catch (Exception ex)
      {
        Trace.TraceError("Error reading int value for element: {0}. {1}", name, ex.ToString());
        throw;
      }
    }

    /// <summary>
    /// Same contract as ReadXmlInt, without parsing. An element that contains child elements makes
    /// the read throw, and that error is rethrown as well.
    /// </summary>
    private string ReadXmlString(XmlReader reader)
    {
      string name = reader.Name;
      try
      {
        return reader.ReadElementContentAsString();
      }
      catch (Exception ex)
      {
        Trace.TraceError("Error reading string value for element: {0}. {1}", name, ex.ToString());
        throw;
      }
    }

    /// <summary>
    /// Numeric settings, WorkDir and LicDir are always written. The other strings are written only
    /// when they hold non-whitespace text, so an absent proxy or daemon value never reaches the
    /// library as an empty element.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
      writer.WriteElementString("NSAEnabled", NSAEnabled.ToString());
      writer.WriteElementString("NSLEnabled", NSLEnabled.ToString());
      writer.WriteElementString("SecurityValue", SecurityValue.ToString());
      writer.WriteElementString("OfflineMode", OfflineMode.ToString());
      writer.WriteElementString("WorkDir", WorkDir);
      writer.WriteElementString("LicDir", LicDir);
      writer.WriteElementString("LogLevel", LogLevel.ToString());
      writer.WriteElementString("LogQLen", LogQLen.ToString());
      writer.WriteElementString("CacheQlen", CacheQlen.ToString());
      writer.WriteElementString("SoapThreadsMin", SoapThreadsMin.ToString());
      writer.WriteElementString("SoapThreadsMax", SoapThreadsMax.ToString());
      if (!string.IsNullOrWhiteSpace(ProxyIP))
      {
        writer.WriteElementString("ProxyIP", ProxyIP);
      }
      if (!string.IsNullOrWhiteSpace(ProxyPort))
      {
        writer.WriteElementString("ProxyPort", ProxyPort);
      }
      if (!string.IsNullOrWhiteSpace(ProxyUsername))
      {
        writer.WriteElementString("ProxyUsername", ProxyUsername);
      }
      if (!string.IsNullOrWhiteSpace(ProxyPassword))
      {
        writer.WriteElementString("ProxyPassword", ProxyPassword);
      }
      if (!string.IsNullOrWhiteSpace(DaemonIP))
      {
        writer.WriteElementString("DaemonIP", DaemonIP);
      }
      if (!string.IsNullOrWhiteSpace(DaemonPort))
      {
        writer.WriteElementString("DaemonPort", DaemonPort);
      }
      if (!string.IsNullOrWhiteSpace(DaemonUsername))
      {
        writer.WriteElementString("DaemonUsername", DaemonUsername);
      }
      if (!string.IsNullOrWhiteSpace(DaemonPass))
      {
        writer.WriteElementString("DaemonPass", DaemonPass);
      }
      if (!string.IsNullOrWhiteSpace(WorkGroup))
      {
        writer.WriteElementString("WorkGroup", WorkGroup);
      }
      writer.WriteElementString("MaxLogSize", MaxLogSize.ToString());
    }

    #endregion IXmlSerializable implementation
  }

  #endregion Configuration

  #region Nalpeiron provider implementation

  /// <summary>
  /// Nalpeiron provider - ILicenseProvider implementation
  /// </summary>
  internal class NalpeironProvider : ILicenseProvider, IAnalyticsProvider
  {
    /// <summary>
    /// The value Initialize compares the library's privacy setting against, and the value it
    /// switches to.
    /// </summary>
    private const int PRIVACY_ON = 0;
    private const int PRIVACY_OFF = 2;

    public static ILicenseProvider Licensing { get { return s_instance; } }
    public static IAnalyticsProvider Analytics { get { return s_instance; } }

    /// <summary>
    /// One instance backs both Licensing and Analytics, so every caller shares the same
    /// _initialized flag.
    /// </summary>
    private static NalpeironProvider s_instance = new NalpeironProvider();

    private const string LICENSE_CONFIG = @"UiPath\License.config";
    private const int CUSTOMER_ID = 3867;
    private const int PRODUCT_ID = 103;
    /// <summary>
    /// True only after the library has opened and validated. Release clears it, and a failed open
    /// or validation leaves it false.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// Private constructor - see LicenseProvider for a safe wrapper around this implementation
    /// </summary>
    private NalpeironProvider()
    {
    }

    /// <summary>
    /// Open the Nalpeiron library and validate it.
    /// </summary>
    /// <param name="configFile">
    /// The service used a configuration (SHAFERXMLParams) file as input parameter
    /// <seealso cref="UiPath.Core.Licensing.ErrorCode"/>
    /// </param>
    /// <returns></returns>
    public ErrorCode Initialize(string configFile = null)
    {
      // After a successful call, repeated calls return Ok without reopening, and configFile is
      // then ignored.
      if (_initialized)
      {
        return ErrorCode.Ok;
      }

      string configuration = NalpeironConfiguration.GetConfigurationString(configFile);

      // The XML string is passed as UTF-8 bytes. A non-Ok result from opening is returned at once
      // and leaves _initialized false.
      ErrorCode errorCode = (ErrorCode)NalpeironWrapper.NalpLibOpen(GetUTF8Bytes(configuration));

      if (ErrorCode.Ok != errorCode)
      {
        return errorCode;
      }

      // Check if we need to enable the analytics and extended analytics reporting
      // We need to uncheck the PRIVACY_OFF in order to get privacy on.
      int privacy = NalpeironWrapper.NSAGetPrivacy();
      // Only the exact PRIVACY_OFF value is switched to PRIVACY_ON; any other current value is
      // left alone.
      if (PRIVACY_OFF == privacy)
      {
        NalpeironWrapper.NSASetPrivacy(PRIVACY_ON);
      }

      // Validation against the fixed CUSTOMER_ID and PRODUCT_ID decides _initialized, and its code
      // is what the caller gets back.
      errorCode = (ErrorCode)NalpeironWrapper.NSLValidateLibrary(CUSTOMER_ID, PRODUCT_ID);
      _initialized = (errorCode == ErrorCode.Ok);

      return errorCode;
    }

    /// <summary>
    /// Close the Nalpeiron library.
    /// </summary>
    /// <returns>
    /// <seealso cref="UiPath.Core.Licensing.ErrorCode"/>
    /// </returns>
    public ErrorCode Release()
    {
      // _initialized is cleared whatever the close returns, so the next Initialize opens the
      // library again.
      int errorCode = NalpeironWrapper.NalpLibClose();
      _initialized = false;

      return (ErrorCode)errorCode;
    }

    /// <summary>
    /// Register/Activate the license. Connect to the Nalpeiron backend and register the license if it's online.
    /// Do the same in offline mode.
    /// </summary>
    /// <param name="licenseCode">The license key</param>
    /// <param name="userData">More our how the user data (custom data given from client, meant to identify user by real name)</param>
    /// <param name="licenseStatus">The license status. How will differ if online / offline requests</param>    
    /// <returns>
    /// <para>If online request then the status of the license will have the license assigned.
    /// Additionally it will store the license locally, for active / trial licenses.
    /// If the license server failed to process the license status will be Undetermined.
    /// </para>
    /// <para>If offline request then the license status will be either Waitingforactivationcert or ActivationCertError
    /// The response code will be CertificateRequestAlreadyMade or InternalLogicError</para>
    /// <seealso cref="UiPath.Core.Licensing.ErrorCode"/>
    /// </returns>
    public ErrorCode Register(string licenseCode, UserData userData, out LicenseStatus licenseStatus)
    {
      int status = 0;
      // A null userData is sent as a null buffer, and GetUTF8Bytes also turns a null or empty
      // license code into null.
      string dataAsXml = userData != null ? userData.ToXml() : null;
      int errorCode = NalpeironWrapper.NSLGetLicense(GetUTF8Bytes(licenseCode), ref status, GetUTF8Bytes(dataAsXml));
      // The integer the native call writes is cast directly, so any value it returns shows up as a
      // LicenseStatus even when it is not a named member.
      licenseStatus = (LicenseStatus)status;
     
      return (ErrorCode)errorCode;
    }

    /// <summary>
    /// Deactivate the license.
    /// </summary>
    /// <param name="licenseStatus"></param>
    /// <param name="licenseCode">The license key. If null then the library will handle this case by itself (will identify the stored license)</param>
    /// <returns>
    /// <para>If independend call, with a null license code then the return values can be a combination of:
    /// WaitingDeactivation, WaitingDeactivationOnServer or License no longer on license server</para>
    /// <para>If method is called then returned code will be InternalLogicError.</para>
    /// <seealso cref="UiPath.Core.Licensing.ErrorCode"/>
    /// </returns>
    public ErrorCode Unregister(out LicenseStatus licenseStatus, string licenseCode)
    {
      int status = 0;
      // A null or empty license code is passed as a null buffer, leaving the library to choose the
      // license it has stored.
      int errorCode = NalpeironWrapper.NSLReturnLicense(GetUTF8Bytes(licenseCode), ref status);
      licenseStatus = (LicenseStatus)status;

      return (ErrorCode)errorCode;
    }

    /// <summary>
    /// This will refresh the client with the information from the serve about the current license
    /// </summary>
    /// <returns></returns>
    public ErrorCode ServerRefresh()
    {
      string licenseCode = null;
      // With no stored code, or when reading the code fails, the method reports Ok and skips the
      // server call, so an unlicensed machine never sees an error here. Otherwise it repeats
      // NSLGetLicense with the stored code and no user data, and discards the returned status.
      ErrorCode errorCode = GetLicenseCode(out licenseCode);
      if (ErrorCode.Ok == errorCode && !string.IsNullOrEmpty(licenseCode))
      {
        int status = 0;
        errorCode = (ErrorCode)NalpeironWrapper.NSLGetLicense(GetUTF8Bytes(licenseCode), ref status, null);
      }
      else
      {
        errorCode = ErrorCode.Ok;
      }
      return errorCode;
    }

    /// <summary>
    /// Get the error description for a given error code. This will use the resource file from Nalpeiron,
    /// or will return custom errors added by UiPath
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public string GetErrorDescription(ErrorCode code)
    {
      // Descriptions attached in managed code win. The native message is fetched only when
      // Description() yields null or empty.
      string errorDescription = code.Description();
      if (!string.IsNullOrEmpty(errorDescription))
      {
        return errorDescription;
      }
      IntPtr description = IntPtr.Zero;
      // This call's return value is ignored. A zero pointer leaves the result as Description()
      // produced it.
      NalpeironWrapper.NalpGetErrorMsg((int)code, out description);
      if (IntPtr.Zero != description)
      {
        // The ANSI text is copied into a managed string before NSLFree releases the native buffer.
        // Every pointer-returning call in this class follows the same copy-then-free order.
        errorDescription = Marshal.PtrToStringAnsi(description);
        NalpeironWrapper.NSLFree(description);
      }
      return errorDescription;
    }

    /// <summary>
    /// Get the computer unique ID.
    /// </summary>
    /// <param name="computerId"></param>
    /// <returns>On failure the computer id will be empty.
    /// On success the error code will be Ok.</returns>
    public ErrorCode GetComputerId(out string computerId)
    {
      // Set to empty first, so callers get an empty string rather than null when the library
      // returns no pointer; the error code is returned either way.
      computerId = string.Empty;
      IntPtr computerIdPointer = IntPtr.Zero;

      int errorCode = NalpeironWrapper.NSLGetComputerID(out computerIdPointer);
      if (IntPtr.Zero != computerIdPointer)
      {
        computerId = Marshal.PtrToStringAnsi(computerIdPointer);
        NalpeironWrapper.NSLFree(computerIdPointer);
      }

      return (ErrorCode)errorCode;
    }

    /// <summary>
    /// Get the current license status
    /// </summary>
    /// <param name="licenseStatus"></param>
    /// <returns>The status of the license can be any value from <seealso cref="LicenseStatus"/>. 
    /// If an error occured this will be Undetermined</returns>
    public ErrorCode GetLicenseStatus(out LicenseStatus licenseStatus)
    {
      int status = 0;
      int errorCode = NalpeironWrapper.NSLGetLicenseStatus(out status);
      licenseStatus = (LicenseStatus)status;

      return (ErrorCode)errorCode;
    }

    public ErrorCode GetFeatureStatus(string feature, out FeatureStatus featureStatus)
    {
      int status = 0;
      int ret = (int)(ErrorCode)NalpeironWrapper.NSLGetFeatureStatus(GetUTF8Bytes(feature), ref status);
      featureStatus = (FeatureStatus)status;
      return (ErrorCode)ret;
    }
    
    /// <summary>
    /// Get the current license code (as stored in the Nalpeiron library)
    /// </summary>
    /// <param name="licenseCode"></param>
    /// <returns>If the call was successful then the license code will be the current license code.</returns>
    public ErrorCode GetLicenseCode(out string licenseCode)
    {
      licenseCode = string.Empty;
      IntPtr code = IntPtr.Zero;
      int errorCode = NalpeironWrapper.NSLGetLicenseCode(out code);
      if (IntPtr.Zero != code)
      {
        licenseCode = Marshal.PtrToStringAnsi(code);
        NalpeironWrapper.NSLFree(code);
      }
      return (ErrorCode)errorCode;
    }
    /// <summary>
    /// All four expiry getters zero both outputs and then let the native call fill them through
    /// ref, so callers see zeros unless the call wrote other values.
    /// </summary>
    public ErrorCode GetLicenseExpireDate(out int secondsRemaining, out int expireDate)
    {
      secondsRemaining = expireDate = 0;
      return (ErrorCode)NalpeironWrapper.NSLGetLeaseExpSec(ref secondsRemaining, ref expireDate);
    }
    public ErrorCode GetTrialExpireDate(out int secondsRemaining, out int expireDate)
    {
      secondsRemaining = expireDate = 0;
      return (ErrorCode)NalpeironWrapper.NSLGetTrialExpSec(ref secondsRemaining, ref expireDate);
    }
    public ErrorCode GetMaintainanceExpireDate(out int secondsRemaining, out int expireDate)
    {
      secondsRemaining = expireDate = 0;
      return (ErrorCode)NalpeironWrapper.NSLGetMaintExpSec(ref secondsRemaining, ref expireDate);
    }
    public ErrorCode GetSubscriptionExpireDate(out int secondsRemaining, out int expireDate)
    {
      secondsRemaining = expireDate = 0;
      return (ErrorCode)NalpeironWrapper.NSLGetSubExpSec(ref secondsRemaining, ref expireDate);
    }

    /// <summary>
    /// Reads a user-defined field by key; value stays empty when no pointer comes back.
    /// </summary>
    public ErrorCode GetUserData(string key, out string value)
    {
      value = string.Empty;
      IntPtr valuePointer = IntPtr.Zero;
      int errorCode = NalpeironWrapper.NSLGetUDFValue(GetUTF8Bytes(key), out valuePointer);
      if (IntPtr.Zero != valuePointer)
      {
        value = Marshal.PtrToStringAnsi(valuePointer);
        NalpeironWrapper.NSLFree(valuePointer);
      }

      return (ErrorCode)errorCode;
    }

    public ErrorCode SetUserData(string key, string value)
    {
      // An empty value becomes a null buffer, exactly as null does.
      return (ErrorCode)NalpeironWrapper.NSLPutUDFValue(GetUTF8Bytes(key), GetUTF8Bytes(value));
    }

    public ErrorCode GetOfflineActivationCert(string licenseCode, UserData userData, out string certificate)
    {
      certificate = string.Empty;
      IntPtr certificatePointer = IntPtr.Zero;
      string dataAsXml = userData != null ? userData.ToXml() : null;

      // When a request already exists, ResetCertificateRequest runs and the request is retried
      // exactly once. The code from the second call is returned even if it fails again.
      ErrorCode errorCode = (ErrorCode)NalpeironWrapper.NSLGetActivationCertReq(GetUTF8Bytes(licenseCode), GetUTF8Bytes(dataAsXml), out certificatePointer);
      if(ErrorCode.CertificateRequestAlreadyMade == errorCode)
      {
        ResetCertificateRequest(licenseCode);
        errorCode = (ErrorCode)NalpeironWrapper.NSLGetActivationCertReq(GetUTF8Bytes(licenseCode), GetUTF8Bytes(dataAsXml), out certificatePointer);
      }

      // The certificate is copied only when a pointer came back from whichever attempt ran last.
      if (IntPtr.Zero != certificatePointer)
      {
        certificate = Marshal.PtrToStringAnsi(certificatePointer);
        NalpeironWrapper.NSLFree(certificatePointer);
      }
      return errorCode;
    }

    public ErrorCode GetOfflineDeactivationCert(string licenseCode, out string certificate)
    {
      certificate = string.Empty;
      IntPtr certificatePointer = IntPtr.Zero;
      int errorCode = NalpeironWrapper.NSLGetDeactivationCertReq(GetUTF8Bytes(licenseCode), out certificatePointer);
      if (IntPtr.Zero != certificatePointer)
      {
        certificate = Marshal.PtrToStringAnsi(certificatePointer);
        NalpeironWrapper.NSLFree(certificatePointer);
      }
      return (ErrorCode)errorCode;
    }

    public ErrorCode ImportOfflineCertificate(string licenseCode, string certificate, out LicenseStatus licenseStatus)
    {
      int status = 0;
      // A null or empty certificate is passed as a null buffer.
      int errorCode = NalpeironWrapper.NSLImportCertificate(GetUTF8Bytes(licenseCode), ref status, GetUTF8Bytes(certificate));
      licenseStatus = (LicenseStatus)status;
      return (ErrorCode)errorCode;
    }

    public ErrorCode Ping()
    {
      return (ErrorCode)NalpeironWrapper.NSLTestConnection();
    }
    public ErrorCode CheckoutFeature(string featureName, out FeatureStatus featureStatus)
    {
      int status = 0;
      string code = string.Empty;
      // The current code is looked up first and its error is ignored; an empty code reaches the
      // library as null.
      GetLicenseCode(out code);
      int ret = NalpeironWrapper.NSLCheckoutFeature(GetUTF8Bytes(featureName), ref status, GetUTF8Bytes(code));
      featureStatus = (FeatureStatus)status;
      return (ErrorCode)ret;
    }
    public ErrorCode ReleaseFeature(string featureName)
    {
      // Same lookup as CheckoutFeature: a failed or empty lookup sends a null code.
      string code = string.Empty;
      GetLicenseCode(out code);
      return (ErrorCode)NalpeironWrapper.NSLReturnFeature(GetUTF8Bytes(featureName), GetUTF8Bytes(code));
    }

    /// <summary>
    /// Wrap Nalpeiron system info SXSIAPI_System_Info.
    /// Send user_name, current_culture, ver_major:ver_minor, edition, build, 
    /// license_status and client_data (XML)
    /// </summary>
    /// <param name="edition"></param>
    /// <param name="licenseStatus"></param>
    /// <returns></returns>
    public ErrorCode SendInfo(string edition, LicenseStatus licenseStatus = LicenseStatus.Undetermined)
    {
      // Receives a native error value that is never inspected; only the call's return becomes the
      // result.
      uint errorCode = 0;

      var userName                = Environment.UserName;
      var current_culture         = System.Globalization.CultureInfo.CurrentCulture.DisplayName;
      var versionAssembly         = Assembly.GetExecutingAssembly().GetName().Version;
      var currentVersionString    = versionAssembly.ToString(2);
      var build                   = versionAssembly.Build.ToString();
      var data                    = new UserData(null);
      var client_data             = data.ToXml();
      // The license status is sent by its enum name, which is Undetermined when the caller omits
      // it.
      int ret = NalpeironWrapper.NSASysInfo( GetUTF8Bytes(userName),
                                                                  GetUTF8Bytes(current_culture),
                                                                  GetUTF8Bytes(currentVersionString),
                                                                  GetUTF8Bytes(edition),
                                                                  GetUTF8Bytes(build),
                                                                  GetUTF8Bytes(licenseStatus.ToString()),
                                                                  GetUTF8Bytes(client_data),
                                                                  ref errorCode
                                                            );
      return (ErrorCode)ret;
    }

    private byte[] GetUTF8Bytes(string data)
    {
      // Null and empty both map to null, so the native calls never get a zero-length buffer, and
      // passing "" is treated the same as passing nothing.
      if (!string.IsNullOrEmpty(data))
      {
        return Encoding.UTF8.GetBytes(data);
      }
      return null;
    }

    /// <summary>
    /// Deletes the files that the library keeps in the default license folder (cache, lease,
    /// logs); refused while the library is open.
    /// </summary>
    public bool ClearFiles()
    {
      // Returns false while _initialized is set or the default folder is unknown. A folder that
      // does not exist counts as success.
      if (_initialized || NalpeironConfiguration.DefaultWorkingFolder == null)
      {
        return false;
      }
      try
      {
        if (Directory.Exists(NalpeironConfiguration.DefaultWorkingFolder))
        {
          // Only top-level files are deleted; subfolders and their contents stay. A failure
          // partway through leaves the remaining files in place and returns false.
          foreach (string file in Directory.GetFiles(NalpeironConfiguration.DefaultWorkingFolder))
          {
            File.Delete(file);
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        Trace.TraceError("Error clearing the license files: {0}", ex.ToString());
        return false;
      }
    }

    /// <summary>
    /// Called before an activation request is retried. It imports a null certificate for the
    /// license and returns true only when that call returns -1055; its only caller ignores the
    /// result.
    /// </summary>
    private bool ResetCertificateRequest(string licenseCode)
    {
      int status = 0;
      return (-1055 == NalpeironWrapper.NSLImportCertificate(GetUTF8Bytes(licenseCode), ref status, null));
    }
    #region Analytics
    /// <summary>
    /// Always returns null, so every analytics event is sent without client data.
    /// </summary>
    private byte[] GetAnalyticsClientData()
    {
      return null;
    }

    /// <summary>
    /// Analytics events are tagged with the current Windows user name. The native error value is
    /// discarded, so none of these calls reports failure.
    /// </summary>
    public void AppStart()
    {
      uint errorCode = 0;
      NalpeironWrapper.NSAAppStart(GetUTF8Bytes(Environment.UserName), GetAnalyticsClientData(), ref errorCode);
    }

    public void AppStop()
    {
      uint errorCode = 0;
      NalpeironWrapper.NSAAppStop(GetUTF8Bytes(Environment.UserName), GetAnalyticsClientData(), ref errorCode);
    }

    /// <summary>
    /// The feature name is sent as given; a null or empty name reaches the library as a null
    /// buffer.
    /// </summary>
    public void FeatureStart(string feature)
    {
      uint errorCode = 0;
      NalpeironWrapper.NSAFeatureStart(GetUTF8Bytes(Environment.UserName), GetUTF8Bytes(feature), GetAnalyticsClientData(), ref errorCode);
    }

    public void FeatureStop(string feature)
    {
      uint errorCode = 0;
      NalpeironWrapper.NSAFeatureStop(GetUTF8Bytes(Environment.UserName), GetUTF8Bytes(feature), GetAnalyticsClientData(), ref errorCode);
    }

    public void FeatureStart(Permission permission)
    {
      FeatureStart(permission.FriendlyName());
    }

    public void FeatureStop(Permission permission)
    {
      FeatureStop(permission.Id());
    }
    #endregion
  }
  #endregion Nalpeiron provider implementation
}
