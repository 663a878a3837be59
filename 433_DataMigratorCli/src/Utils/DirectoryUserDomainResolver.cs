/*
 * Try-style signature: returns a bool and writes a string out parameter.
 */
namespace DataMigrator.Cli.Utils;

public delegate bool DirectoryUserDomainDiscovererDelegate(string input, out string output);
