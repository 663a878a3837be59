/*
 * Declares format services: asynchronous table extraction from a marked area, and synchronous
 * derivation of alternative values for dates, addresses, names and numbers.
 */
using System.Threading.Tasks;
using UiPath.DocumentUnderstanding.Contracts.Format;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.ValidationStation.DTO.Format;
using TableResult = UiPath.TorvaVio.ValidationStation.DTO.Format.TableResult;

namespace UiPath.TorvaVio.ValidationStation.Providers
{
    internal interface IFormatProvider
    {
        Task<TableResult> GetTableExtraction(MarkedTableArea markedTableArea, OperationContext context);
        /// <summary>
        /// Only date and number derivation take a language; date also takes a format.
        /// </summary>
        DerivedValueResult[] GetDateDerivedValues(string date, string language, string format);
        DerivedValueResult[] GetAddressDerivedValues(string address);
        DerivedValueResult[] GetNameDerivedValues(string name);
        DerivedValueResult[] GetNumberDerivedValues(string number, string language);
    }
}
