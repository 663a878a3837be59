/*
 * Tracks two flag sets of analysis types: those a server supports and those it is known not to
 * support. The Add methods only ever set more flags and never clear any. A query returns true only
 * when every flag in its argument is present in the matching set, so combined flags need all of
 * them. A server whose supported set equals None counts as basic.
 */
namespace UiPath.CV.Services
{
    internal class CvServerCapabilities
    {
        private CvAnalysisType _analysisTypes;
        private CvAnalysisType _notSupportedAnalysisTypes;

        public CvServerCapabilities( CvAnalysisType analysisType )
        {
            _analysisTypes = analysisType;
        }

        public CvServerCapabilities( CvAnalysisType analysisType, CvAnalysisType notSupported ) : this( analysisType )
        {
            _notSupportedAnalysisTypes = notSupported;
        }

        public bool IsAnalysisSupported( CvAnalysisType cvAnalysisType )
        {
            return ( _analysisTypes & cvAnalysisType ) == cvAnalysisType;
        }

        public bool IsAnalysisUnsupported( CvAnalysisType cvAnalysisType )
        {
            return ( _notSupportedAnalysisTypes & cvAnalysisType ) == cvAnalysisType;
        }

        public bool IsBasicServer()
        {
            return _analysisTypes == CvAnalysisType.None;
        }

        public void AddCapability( CvAnalysisType cvAnalysisType )
        {
            _analysisTypes |= cvAnalysisType;
        }

        public void AddNotSupportedCapability( CvAnalysisType cvAnalysisType )
        {
            _notSupportedAnalysisTypes |= cvAnalysisType;
        }
    }
}
