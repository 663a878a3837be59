/*
 * Registers and removes the Excel add-in in the current user's registry and manages its VSTO
 * security inclusion entries. RegisterExcelAddIn writes the Office add-in key that points at the
 * .vsto manifest under the given folder. It then deletes any inclusion entry whose Url targets
 * that same manifest. Finally it adds a fresh entry built from the manifest's RSA public key.
 * Registration and removal share the same folder-to-URL rule, so both must receive the same
 * studioPath. The class also detects an Excel COM registration on the machine and ends Excel
 * processes in the current session.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using UiPath.Integration.OfficeExtensions.Utils;

namespace UiPath.Integration.OfficeExtensions.ExcelAddin
{
    internal class ExcelAppService : IExcelAppService
    {
        /// <summary>
        /// Each subkey under this path is a GUID-named inclusion entry holding a PublicKey and a
        /// Url value.
        /// </summary>
        public const string VstoSecurityInclusionKey = "Software\\Microsoft\\VSTO\\Security\\Inclusion";
        public const string RegValueFriendlyName = "FriendlyName";
        public const string RegValueDescription = "Description";
        public const string RegValueManifest = "Manifest";
        public const string RegValueLoadBehavior = "LoadBehavior";

        public const string ExcelAddinKey = "Software\\Microsoft\\Office\\Excel\\AddIns\\UiPath.Integration.ExcelAddIn";
        private readonly ILogWriter _logWriter;
        private readonly IRegistry _registry;
        private readonly RegistryHelper _regHelper;

        public ExcelAppService(ILogWriter logWriter, IRegistry registry)
        {
            _logWriter = logWriter;
            _registry = registry;
            _regHelper = new RegistryHelper(_logWriter);
        }

        /// <summary>
        /// Returns true when the Excel.Application class registration exists under the machine
        /// hive; the key is only opened and disposed, and no value is read.
        /// </summary>
        public bool IsExcelnstalled()
        {
            using (var officeKey = _registry.LocalMachine.OpenSubKey(@"Software\Classes\Excel.Application"))
            {
                return officeKey != null;
            }
        }

        /// <summary>
        /// If already registered, we need to change the path for the .vsto. This will be necessary when updateing the packages
        /// </summary>
        /// <param name="studioPath"></param>
        /// <param name="isRepairOnly"></param>
        /// <param name="addToInclusionList"></param>
        /// <returns>Install if this is the first time installation, otherwise Repair</returns>
        public AddInRegisterBehavior RegisterExcelAddIn(string studioPath, bool isRepairOnly, bool addToInclusionList = true)
        {
            var vstoFullPath = Path.Combine(studioPath, "UiPath.Integration.ExcelAddIn.vsto");
            _logWriter.Trace("UiPath ExcelAddIn path is " + vstoFullPath);
            // Stays Install only when the add-in key did not exist beforehand and had to be
            // created.
            var installationBehavior = AddInRegisterBehavior.Install;

            var excelAddinKey = _registry.CurrentUser.OpenSubKey(ExcelAddinKey, true);
            try
            {
                if (excelAddinKey == null)
                {
                    if (isRepairOnly)
                    {
                        // In repair mode a missing key means nothing was ever installed, so
                        // nothing is created and the inclusion list is left untouched.
                        _logWriter.Trace($"Repair mode - Excel Addin not instaled - nothing to do");
                        return AddInRegisterBehavior.Repair;
                    }

                    _logWriter.Trace($"Creating registry key {ExcelAddinKey}");
                    excelAddinKey = _registry.CurrentUser.CreateSubKey(ExcelAddinKey);
                }
                else
                {
                    // An existing key means an earlier registration; its values are still
                    // rewritten below so that a changed studioPath takes effect.
                    installationBehavior = AddInRegisterBehavior.Repair;
                }

                //Set keys
                _regHelper.UpdateOrCreateRegistryValue(excelAddinKey, RegValueFriendlyName, "UiPath Integration for Excel", RegistryValueKind.String);
                _regHelper.UpdateOrCreateRegistryValue(excelAddinKey, RegValueDescription, "UiPath Integration for Excel", RegistryValueKind.String);
                // For studioPath C:\S the Manifest value becomes the .vsto path under C:\S with
                // "|vstolocal" appended.
                _regHelper.UpdateOrCreateRegistryValue(excelAddinKey, RegValueManifest, vstoFullPath + "|vstolocal", RegistryValueKind.String);
                _regHelper.UpdateOrCreateRegistryValue(excelAddinKey, RegValueLoadBehavior, 3, RegistryValueKind.DWord);
            }
            finally
            {
                // Disposes the key on every path, including the early repair return, where it is
                // null.
                excelAddinKey?.Dispose();
            }

            _logWriter.Trace("Adding the add-in to the VSTO security inclusion list");
            if (addToInclusionList)
            {
                RemoveAddInFromInclusionList(studioPath);
                //Note: If the add-in does not have fulltrust on "execution" of library then addin will not work MSDN: [https://msdn.microsoft.com/library/bb332355.aspx]
                ExtractPublicKeyFromVstoAndAddToInclusionList(vstoFullPath);
            }

            return installationBehavior;
        }

        public void RemoveExcelAddIn(string studioPath)
        {
            // Passing false makes removal a no-op when the add-in key is already gone.
            _registry.CurrentUser.DeleteSubKeyTree(ExcelAddinKey, throwOnMissingSubKey: false);
            RemoveAddInFromInclusionList(studioPath);
        }

        public void KillExcelProcesses()
        {
            // Process names are matched without the .exe extension.
            var excelProcesses = Process.GetProcessesByName("EXCEL");
            int studioSessionId = -1;
            using (var currentProcess = Process.GetCurrentProcess())
            {
                studioSessionId = currentProcess.SessionId;
            }

            foreach (var excelProcess in excelProcesses)
            {
                try
                {
                    // We only want to terminate Excel instances from the same session
                    if (excelProcess.SessionId == studioSessionId)
                    {
                        excelProcess.Kill();
                    }
                }
                finally
                {
                    // Each Process handle is disposed even when Kill throws; that exception still
                    // propagates and ends the loop.
                    excelProcess?.Dispose();
                }
            }
        }

        public void RemoveAddInFromInclusionList(string studioPath)
        {
            using (var registryKey = _registry.CurrentUser.OpenSubKey(VstoSecurityInclusionKey, writable: true))
            {
                if (registryKey == null) return;

                // GetSubKeyNames returns an array taken before the loop, so deleting entries
                // inside the loop does not change what is iterated.
                foreach (var inlusionKeyName in registryKey.GetSubKeyNames())
                {
                    // Name holds the full key path including the hive, which is the form the
                    // path-based GetValue call expects.
                    var inclusionKeyPath = registryKey.Name + "\\" + inlusionKeyName;
                    _logWriter.Trace("Checking inclusion key " + inclusionKeyPath);

                    var urlString = _registry.GetValue(inclusionKeyPath, "Url", null) as string;

                    // Entries without a string Url cannot be matched and are left in place.
                    if (urlString != null)
                    {
                        var publicKey = _registry.GetValue(inclusionKeyPath, "PublicKey", null);
                        _logWriter.Trace($"Current RSA Key {publicKey}");
                        _logWriter.Trace("Current url " + urlString);

                        var vstoFullPath = "file:///" + Path.Combine(studioPath, "UiPath.Integration.ExcelAddIn.vsto");
                        // The URL is rebuilt from studioPath exactly as
                        // ExtractPublicKeyFromVstoAndAddToInclusionList writes it, and compared
                        // without regard to case.
                        if (urlString.Equals(vstoFullPath, StringComparison.OrdinalIgnoreCase))
                        {
                            _logWriter.Trace($"Removing existing inclusion entry for this url");
                            registryKey.DeleteSubKeyTree(inlusionKeyName);
                        }
                    }
                }
            }
        }

        private void ExtractPublicKeyFromVstoAndAddToInclusionList(string vstoPath)
        {
            var doc = new XmlDocument();
            // With no resolver, loading the manifest fetches no external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(vstoPath);

            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ns", "http://www.w3.org/2000/09/xmldsig#");

            // Takes the first RSAKeyValue element in the XML-DSig namespace anywhere in the
            // manifest; OuterXml keeps its enclosing tags.
            var node = doc.SelectSingleNode("//ns:RSAKeyValue", nsmgr);
            if (node == null)
            {
                // Thrown before any registry write, so a manifest without a key leaves the
                // inclusion list unchanged.
                throw new ExcelAddinSetupException($"RSAKeyValue extracted from {vstoPath} is empty");
            }

            var publicKey = node.OuterXml;
            _logWriter.Trace($"RSAKeyValue is {publicKey}");

            // A new GUID is used on every call, so duplicate entries are avoided only by the
            // removal that RegisterExcelAddIn runs beforehand.
            var keyGuid = Guid.NewGuid();
            var inclusionSubKeyPath = string.Format("{0}\\{1}", VstoSecurityInclusionKey, keyGuid);

            using (var inclusionSubKey = _registry.CurrentUser.CreateSubKey(inclusionSubKeyPath))
            {
                _regHelper.UpdateOrCreateRegistryValue(inclusionSubKey, "PublicKey", publicKey, RegistryValueKind.String);
                _regHelper.UpdateOrCreateRegistryValue(inclusionSubKey, "Url", "file:///" + vstoPath, RegistryValueKind.String);
            }
        }
    }
}
