extern alias P312;
using System;
using System.IO;
using UiPath.ChildSession.Client.Helpers;
using Xunit;

namespace Enterprise.Tests.P312
{
    /// <summary>
    /// One forms thread for the session windows of the child session tests, and a settings folder
    /// of their own.
    /// </summary>
    public sealed class ChildSessionFixture : IDisposable
    {
        public ChildSessionFixture()
        {
            ConfigFolder = Enterprise.Tests.ConfigFolder.Path;
            FormsHost = new WindowsFormsApplicationHost();
        }

        public string ConfigFolder { get; }
        public WindowsFormsApplicationHost FormsHost { get; }

        public string SettingsFile(string name) =>
            Path.Combine(P312::UiPath.Shared.Configuration.UserConfiguration.ProductFolderForRoamingUser, name);

        public void Dispose() => FormsHost.Dispose();
    }

    [CollectionDefinition("ChildSession")]
    public class ChildSessionCollection : ICollectionFixture<ChildSessionFixture>
    {
    }
}
