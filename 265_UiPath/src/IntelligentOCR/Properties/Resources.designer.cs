namespace UiPath.IntelligentOCR.Properties
{
    internal class Resources : UiPath_IntelligentOCR
    {
        public Resources()
        {
        }
    }
}
