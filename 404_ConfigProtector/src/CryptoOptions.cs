/*
 * Describes the command-line options: two flags that choose encryption or decryption, the settings
 * file to read, and an optional separate output path.
 */
namespace ConfigProtector
{
    using CommandLine;

    public class CryptoOptions
    {
        [Option("pe", Default = false, HelpText = "Encrypt appsettings file")]
        public bool Pe { get; set; }

        [Option("de", Default = false, HelpText = "Decrypt appsettings file")]
        public bool De { get; set; }

        [Option('f', "configfile", Required = false, Default = "appsettings.Production.json", HelpText = "appsettings file path and name")]
        public string Filename { get; set; }

        /// <summary>
        /// Left null when omitted, and Program then writes the result back over Filename.
        /// </summary>
        [Option('o', "output", Required = false, HelpText = "Output encrypted file path and name if different than config file")]
        public string OutputFile { get; set; }
    }
}
