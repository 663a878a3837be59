using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests.P160
{
    /// <summary>
    /// Starts the installer's command executer as its README says, one verb a run. Under Mono the
    /// machine registry is kept in the folder that MONO_REGISTRY_PATH names: each run gets its own.
    /// </summary>
    public class CommandExecuterProgramTests : IDisposable
    {
        private const string UninstallKey = @"software/wow6432node/microsoft/windows/currentversion/uninstall";

        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UiPath.Bootstrapper.CommandExecuter.exe");

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "p160-" + Guid.NewGuid().ToString("N"));

        public CommandExecuterProgramTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        private string LogFile => Path.Combine(_dir, "setup.log");

        /// <summary>The log that the program writes for <see cref="LogFile"/>.</summary>
        private string Log => File.ReadAllText(Path.Combine(_dir, "setup_CommandExecuter.log"));

        // before: what each attempt starts from (a run killed as hung is made again from the start).
        private int Run(string args, string path = null, Action before = null) => MonoExit.Twice(() =>
        {
            before?.Invoke();
            var mono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(mono ? "mono" : Exe, (mono ? "\"" + Exe + "\" " : "") + args)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_dir, "registry");
            if (path != null)
                start.EnvironmentVariables["PATH"] = path + Path.PathSeparator + start.EnvironmentVariables["PATH"];
            using (var process = Process.Start(start))
            {
                var errors = process.StandardError.ReadToEndAsync();
                MonoExit.Exited(process, 20000);
                Errors = errors.Result;
                return process.ExitCode & 0xFF;
            }
        });

        private string Errors;

        private string BundleKeyFolder(string bundleId) => Path.Combine(_dir, "registry", "LocalMachine", UninstallKey, bundleId.ToLowerInvariant());

        [Fact]
        public void Without_a_verb_or_a_required_option_the_program_reports_the_errors_and_fails()
        {
            Assert.Equal(255, Run(""));
            Assert.Contains("NoVerbSelectedError", Errors);

            Assert.Equal(255, Run("writeRegistryVersion -b {B}"));
            Assert.Contains("MissingRequiredOptionError", Errors);
        }

        [Fact]
        public void WriteRegistryVersion_writes_the_display_version_under_the_bundle_key_and_logs_beside_the_given_log()
        {
            Assert.Equal(0, Run($"writeRegistryVersion -b {{C0FFEE}} -v 21.4.3 -l \"{LogFile}\""));

            var values = File.ReadAllText(Path.Combine(BundleKeyFolder("{C0FFEE}"), "values.xml"));
            Assert.Contains("name=\"DisplayVersion\"", values);
            Assert.Contains(">21.4.3<", values);
            Assert.Contains("Display version 21.4.3 written successfully", Log);
        }

        [Fact]
        public void UninstallBundle_removes_the_bundle_key_and_its_package_cache_folder_and_succeeds_again_when_they_are_gone()
        {
            var productCode = "{" + Guid.NewGuid() + "}";
            var packageCache = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Package Cache");
            var cacheExisted = Directory.Exists(packageCache);
            var bundleCache = Path.Combine(packageCache, productCode);
            try
            {
                Directory.CreateDirectory(Path.Combine(bundleCache, "sub"));
                File.WriteAllText(Path.Combine(bundleCache, "sub", "bundle.exe"), "x");
                Assert.Equal(0, Run($"writeRegistryVersion -b {productCode} -v 1.0"));
                Assert.True(Directory.Exists(BundleKeyFolder(productCode)));

                Assert.Equal(0, Run($"uninstallBundle -p {productCode}"));
                Assert.False(Directory.Exists(BundleKeyFolder(productCode)));
                Assert.False(Directory.Exists(bundleCache));

                Assert.Equal(0, Run($"uninstallBundle -p {productCode}"));
            }
            finally
            {
                if (Directory.Exists(bundleCache))
                    Directory.Delete(bundleCache, true);
                if (!cacheExisted && Directory.Exists(packageCache))
                    Directory.Delete(packageCache, true);
            }
        }

        [Fact]
        public void UninstallPackages_runs_the_installer_for_each_code_in_turn_and_stops_at_the_first_that_does_not_return_zero()
        {
            // A made msiexec that notes its arguments and refuses the second product.
            var bin = Path.Combine(_dir, "bin");
            Directory.CreateDirectory(bin);
            var calls = Path.Combine(_dir, "calls.txt");
            File.WriteAllText(Path.Combine(bin, "msiexec.exe"), $"#!/bin/sh\necho \"$@\" >> \"{calls}\"\ncase \"$*\" in *SECOND*) exit 7;; esac\nexit 0\n");
            Process.Start("chmod", $"+x \"{Path.Combine(bin, "msiexec.exe")}\"").WaitForExit();

            Assert.Equal(7, Run($"uninstallPackages -p FIRST SECOND THIRD -l \"{LogFile}\"", bin, () => File.Delete(calls)));

            var lines = File.ReadAllLines(calls);
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("/x FIRST /q /L* ", lines[0]);
            Assert.EndsWith("_FIRST.log", lines[0]);
            Assert.StartsWith("/x SECOND /q ", lines[1]);
            Assert.Contains("Command exited with error code 7", Log);
        }

        [Fact]
        public void UninstallPackages_fails_when_the_installer_cannot_be_started()
        {
            Assert.Equal(255, Run($"uninstallPackages -p {{A1}} -l \"{LogFile}\"", Path.Combine(_dir, "none")));
            Assert.Contains("Uninstalling product code {A1} failed!", Log);
        }

        [Fact]
        public void ValidateCertificates_writes_a_failed_result_when_neither_the_certificate_nor_the_website_binding_is_found()
        {
            var output = Path.Combine(_dir, "out.json");
            Assert.Equal(0, Run($"validateCertificates -s 00112233 -w \"Default Web Site\" -o \"{output}\" -l \"{LogFile}\""));

            var result = JObject.Parse(File.ReadAllText(output));
            Assert.False((bool)result["CertificateSingingOk"]);
            Assert.False((bool)result["CertificateTrustOk"]);
            Assert.False((bool)result["CertificatePrivateKeyOk"]);
            Assert.Equal(JTokenType.Null, result["WebsiteCertificateThumbprint"].Type);
            Assert.Contains("The certificate 00112233 could not be found in LocalMachine\\My certificate store", Log);
            Assert.Contains("Site 'Default Web Site' does not have an SSL certificate binding", Log);
        }

        [Fact]
        public void ValidateCertificates_checks_a_certificate_of_the_machine_store_found_by_thumbprint_and_by_subject()
        {
            // A self-signed certificate made for the test, put in LocalMachine\My and taken out after.
            var subject = "p160-" + Guid.NewGuid().ToString("N");
            var file = Path.Combine(_dir, "test.cer");
            var openssl = Process.Start(new ProcessStartInfo("openssl", $"req -x509 -newkey rsa:2048 -nodes -keyout \"{Path.Combine(_dir, "key.pem")}\" -outform DER -out \"{file}\" -subj /CN={subject} -days 2")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            });
            openssl.StandardError.ReadToEnd();
            openssl.WaitForExit();
            var certificate = new X509Certificate2(file);

            var storeFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ".mono", "certs", "My");
            var storeExisted = Directory.Exists(storeFolder);
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            try
            {
                var output = Path.Combine(_dir, "out.json");
                Assert.Equal(0, Run($"validateCertificates -s {certificate.Thumbprint} -t {subject} -o \"{output}\" -l \"{LogFile}\""));

                var result = JObject.Parse(File.ReadAllText(output));
                // Found by subject: the requested value is echoed back. Self-signed and not in the
                // trusted roots, so not trusted, with the chain's diagnostics.
                Assert.Equal(subject, (string)result["WebsiteCertificateThumbprint"]);
                Assert.False((bool)result["CertificateTrustOk"]);
                Assert.False(string.IsNullOrEmpty((string)result["CertificateTrustWarnDetails"]));
                Assert.Contains($"Certificate {certificate.Thumbprint} could not be validated and is not trusted by this machine.", Log);
                // Found by thumbprint, the signing check and the trust check report that the
                // certificate (stored without its key) has no private key.
                Assert.DoesNotContain("could not be found", Log);
                Assert.False((bool)result["CertificateSingingOk"]);
                Assert.False((bool)result["CertificatePrivateKeyOk"]);
                Assert.Contains($"The certificate {certificate.Thumbprint} cannot be used to sign objects", Log);
                Assert.Contains($"The certificate CN={subject} ({certificate.Thumbprint}) does not contain a private key", Log);
            }
            finally
            {
                store.Remove(certificate);
                store.Close();
                if (!storeExisted && Directory.Exists(storeFolder) && !Directory.EnumerateFileSystemEntries(storeFolder).Any())
                    Directory.Delete(storeFolder);
            }
        }
    }
}
