/*
 * Logging contract with one string-message method for each of three severities.
 */
namespace UiPath.Common
{
    interface ILogger
    {
        void Error(string msg);
        void Info(string msg);
        void Warning(string msg);
    }
}
