// Stand-in for IIS's administration library: the server's sites and their bindings. IIS (a web
// server host) is not rebuilt and is not on this machine, so the server has no sites.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager : IDisposable
    {
        public SiteCollection Sites { get; } = new SiteCollection();

        public void Dispose()
        {
        }
    }

    public sealed class SiteCollection : List<Site>
    {
        /// <summary>The site of that name, or null.</summary>
        public Site this[string name] => this.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public sealed class Site
    {
        public string Name { get; set; }

        public List<Binding> Bindings { get; } = new List<Binding>();
    }

    public sealed class Binding
    {
        public string Protocol { get; set; }

        public byte[] CertificateHash { get; set; }
    }
}
