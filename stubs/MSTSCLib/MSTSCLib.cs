// Stand-in for the Remote Desktop control's COM interfaces: the settings that the session window
// sets before it connects, and the disconnect reasons it reads afterwards.
namespace MSTSCLib
{
    public enum ExtendedDisconnectReasonCode
    {
        exDiscReasonNoInfo = 0,
        exDiscReasonAPIInitiatedDisconnect = 1,
    }

    public interface IMsRdpClientAdvancedSettings6
    {
        bool EnableCredSspSupport { get; set; }
        bool SmartSizing { get; set; }
        bool DisplayConnectionBar { get; set; }
        bool RedirectSmartCards { get; set; }
        string PluginDlls { get; set; }
    }

    public interface IMsRdpClient7
    {
        IMsRdpClientAdvancedSettings6 AdvancedSettings7 { get; }
        ExtendedDisconnectReasonCode ExtendedDisconnectReason { get; }
        string GetErrorDescription(uint disconnectReason, uint extendedDisconnectReason);
    }

    public interface IMsRdpExtendedSettings
    {
        void set_Property(string propertyName, ref object value);
    }
}
