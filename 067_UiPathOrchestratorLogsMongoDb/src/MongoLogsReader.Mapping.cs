using System.Collections.Generic;
using UiPath.Orchestrator.Application.Dto.Logging;

namespace UiPath.Orchestrator.Logs.MongoDb
{
    public partial class MongoLogsReader
    {
        /// <summary>
        /// Maps the stored documents to the logs API's entries through the mapping that the module
        /// adds (the stored machine name becomes HostMachineName).
        /// </summary>
        private List<LogDto> ParseMongoRobotLogs(IEnumerable<MongoUiLog> mongoLogs)
        {
            return Mapper.Map<IEnumerable<MongoUiLog>, List<LogDto>>(mongoLogs);
        }
    }
}
