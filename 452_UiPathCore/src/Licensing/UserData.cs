using System;
using System.Xml.Linq;

namespace UiPath.Core.Licensing
{
    /// <summary>
    /// Who registers a licence: the e-mail the client gives, with this machine's user and name;
    /// it goes to the licence server as XML.
    /// </summary>
    public class UserData
    {
        public UserData(string email)
        {
            Email = email;
            UserName = Environment.UserName;
            MachineName = Environment.MachineName;
        }

        public string Email { get; set; }
        public string UserName { get; set; }
        public string MachineName { get; set; }

        public string ToXml()
        {
            return new XElement("UserData",
                new XElement("Email", Email ?? string.Empty),
                new XElement("UserName", UserName ?? string.Empty),
                new XElement("MachineName", MachineName ?? string.Empty)).ToString(SaveOptions.DisableFormatting);
        }
    }
}
