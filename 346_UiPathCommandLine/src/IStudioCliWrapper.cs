/*
 * Abstracts packing a project into a package, returning the packer's exit code.
 */
namespace UiPath.CommandLine
{
    public interface IStudioCliWrapper
    {
        int PackProject(string projectFilePath, string destinationFolder, string newVersion);
    }
}
