/*
 * Declares a contract that maps an input string to a hash string.
 */
namespace UiPath.Activities.RuntimeGovernance
{
    public interface IHashGenerator
    {
        string GenerateHash(string dataToHash);
    }
}
