/*
 * Holds a file path, an instruction id and a flag that describe a pause.
 */
namespace UiPath.Studio.Contracts.Desktop
{
    public class PauseInfo
    {
        public string FilePath { get; set; }
        public string InstructionId { get; set; }

        public bool OnFirstInstruction { get; set; }

        /// <summary>
        /// True only when both strings are non-null and non-empty; OnFirstInstruction plays no part
        /// in it.
        /// </summary>
        public bool HasValidInstruction => !string.IsNullOrEmpty(FilePath) && !string.IsNullOrEmpty(InstructionId);
    }
}
