/*
 * Builds one extractor per supported DOM framework type when constructed, and returns them by
 * type. Each extractor gets only the services its constructor takes: driver, server configuration
 * and logger factory. Because the instances are stored in the map, every lookup for a given type
 * returns the same object for the life of this service.
 */
using System.Collections.Generic;
using UiPath.Semantic.Activities.Frameworks.SAP.Services;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Services
{
    internal class DOMExtractorFrameworkService : IDOMExtractorFrameworkService
    {
        /// <summary>
        /// Keyed by framework type. Dictionary.Add throws on a duplicate key, so each type can be
        /// registered only once in the constructor.
        /// </summary>
        private readonly Dictionary<DOMFrameworkType, IDOMExtractorFramework> _frameworkMapping = new Dictionary<DOMFrameworkType, IDOMExtractorFramework>();

        public DOMExtractorFrameworkService(IDriverService driverService, IServerConfigurationService configurationService, ITaggedLoggerFactory loggerFactory)
        {
            _frameworkMapping.Add(DOMFrameworkType.SAP, new DOMExtractorSAPFramework(driverService, configurationService, loggerFactory));
            _frameworkMapping.Add(DOMFrameworkType.Workday, new DOMExtractorWorkdayFramework(configurationService));
            _frameworkMapping.Add(DOMFrameworkType.Coupa, new DOMExtractorCoupaFramework());
            _frameworkMapping.Add(DOMFrameworkType.Concur, new DOMExtractorConcurFramework(configurationService));
            _frameworkMapping.Add(DOMFrameworkType.NetSuite, new DOMExtractorNetSuiteFramework(driverService, configurationService));
            _frameworkMapping.Add(DOMFrameworkType.BambooHr, new DOMExtractorBambooHrFramework(driverService, configurationService));
            _frameworkMapping.Add(DOMFrameworkType.DynamicsFinance, new DOMExtractorDynamicsFinanceFramework(configurationService));
        }

        /// <summary>
        /// Returns null instead of throwing when no extractor is registered for the type, so
        /// callers must check the result before using it.
        /// </summary>
        public IDOMExtractorFramework GetExtractorService(DOMFrameworkType frameworkType)
        {
            if (!_frameworkMapping.TryGetValue(frameworkType, out var extractorFramework))
            {
                return null;
            }

            return extractorFramework;
        }
    }
}
