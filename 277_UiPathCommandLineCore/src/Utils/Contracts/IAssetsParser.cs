/*
 * Reads assets from a file and returns success plus the parsed assets and errors; by default all
 * columns are required.
 */
using UiPath.CommandLine.Core.Models;

namespace UiPath.CommandLine.Core.Utils.Contracts;

public interface IAssetsParser
{
    bool GetAssetsFromFile(string assetsFile, out IList<AssetModel> assets, out IList<string> errors, bool requiresAllColumns = true);
}
