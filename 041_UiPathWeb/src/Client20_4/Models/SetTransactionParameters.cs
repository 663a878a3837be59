using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    /// <summary>
    /// Wrapper holding one TransactionResultDto. There is no Validate, so a null result is not
    /// checked here.
    /// </summary>
    public class SetTransactionParameters
    {
        /// <summary>
        /// Initializes a new instance of the SetTransactionParameters class.
        /// </summary>
        public SetTransactionParameters()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SetTransactionParameters class.
        /// </summary>
        public SetTransactionParameters(TransactionResultDto transactionResult = default(TransactionResultDto))
        {
            TransactionResult = transactionResult;
        }

        [JsonProperty(PropertyName = "transactionResult")]
        public TransactionResultDto TransactionResult { get; set; }
    }
}
