/*
 * A WCF service contract that is mapped to HTTP through WebGet and WebInvoke. A job is started by
 * POSTing a stream to /StartJob. It is then queried, cancelled or removed by a job id that is
 * bound from the {jobId} segment of the URI. /IsAlive and /ListJobs take no arguments, and those
 * marked with ResponseFormat Json return JSON.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace UiPath.Models
{
    [ServiceContract]
    public interface IUiPathRemoteContract
    {
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/StartJob")]
        string StartJob(Stream jobInfo);

        [OperationContract, WebGet(UriTemplate = "/QueryJob/{jobId}", ResponseFormat = WebMessageFormat.Json)]
        string QueryJob(string jobId);

        /// <summary>
        /// IsOneWay means the caller gets no reply or fault back, and this is why the return type
        /// is void; RemoveJob works the same way.
        /// </summary>
        [OperationContract(IsOneWay = true), WebGet(UriTemplate = "/CancelJob/{jobId}", ResponseFormat = WebMessageFormat.Json)]
        void CancelJob(string jobId);

        [OperationContract, WebGet(UriTemplate = "/IsAlive", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        bool IsAlive();

        [OperationContract, WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "/ListJobs")]
        string ListJobs();

        [OperationContract(IsOneWay = true), WebGet(UriTemplate = "/RemoveJob/{jobId}", ResponseFormat = WebMessageFormat.Json)]
        void RemoveJob(string jobId);
    }
}
