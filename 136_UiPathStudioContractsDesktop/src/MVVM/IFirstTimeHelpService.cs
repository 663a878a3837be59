namespace UiPath.Studio.Contracts.Desktop.MVVM
{
    /// <summary>The help shown the first times a feature's panel is used (the shell implements it).</summary>
    public interface IFirstTimeHelpService
    {
        /// <summary>The help of the feature; <paramref name="helpUrlFormat"/> gives its documentation link.</summary>
        FirstTimeHelpViewModel GetFirstTimeHelpViewModel(string featureKey, string helpUrlFormat);
    }

    /// <summary>A feature's first-time help, as its panel binds it.</summary>
    public class FirstTimeHelpViewModel
    {
        public FirstTimeHelpViewModel(string featureKey, string helpUrl)
        {
            FeatureKey = featureKey;
            HelpUrl = helpUrl;
        }

        public string FeatureKey { get; }

        public string HelpUrl { get; }
    }
}
