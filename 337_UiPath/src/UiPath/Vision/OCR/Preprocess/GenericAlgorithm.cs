namespace UiPath.Vision.OCR.Preprocess
{
    public enum AlgorithmType
    {
        InvertImage,
    }

    /// <summary>A preprocessing step named by its type, applied through <see cref="BaseImageProcessor.Apply"/>.</summary>
    public class GenericAlgorithm
    {
        public AlgorithmType Type { get; }

        public GenericAlgorithm(AlgorithmType type)
        {
            Type = type;
        }
    }
}
