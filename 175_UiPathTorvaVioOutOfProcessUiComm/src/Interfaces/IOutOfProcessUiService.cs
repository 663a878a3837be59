/*
 * Declares the WCF contracts: IProcessControl for the host's lifecycle and IUiStarter for the
 * windows it opens, combined into the contract the client channel uses. Only the validation and
 * classification station operations declare an Exception fault contract. That is why only the
 * client's wrappers for those two unwrap FaultException<Exception>.
 */
using System;
using System.ServiceModel;
using UiPath.TorvaVio.WPF.Theme;

namespace UiPath.TorvaVio.OutOfProcessUi.Common.Interfaces
{
    [ServiceContract]
    internal interface IProcessControl
    {
        /// <summary>
        /// Receives the directories the client gathers from its loaded assemblies, right after
        /// connecting.
        /// </summary>
        [OperationContract]
        void InitializeProcess(string[] nugetPaths);

        [OperationContract]
        void Shutdown();
    }

    /// <summary>
    /// The contract that the host serves: its lifecycle and the windows it opens.
    /// </summary>
    [ServiceContract]
    internal interface IOutOfProcessUiService : IUiStarter, IProcessControl
    {
    }

    [ServiceContract]
    internal interface IUiStarter
    {
        [OperationContract]
        string OpenValidationStationInTemplateManagerMode(
            string formName,
            string filePath,
            string rawText,
            string serializedDom,
            string serializedTaxonomy,
            string serializedResults,
            ApplicationTheme theme,
            IntPtr ownerWindowHandle);

        [FaultContract(typeof(Exception))]
        [OperationContract]
        string OpenValidationStation(string filePath, 
            string rawText, 
            string serializedDom, 
            string serializedTaxonomy,
            string serializedResults);
        
        [FaultContract(typeof(Exception))]
        [OperationContract]
        string OpenClassificationStation(string filePath, 
            string rawText, 
            string serializedDom, 
            string serializedTaxonomy,
            string serializedResults);

        [OperationContract]
        void OpenTaxonomyManager(string taxonomyFileRelativePath);
    }
}
