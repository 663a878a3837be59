/*
 * Holds a form result as an action string, JSON data, an optional error code and a message; only
 * code in its own assembly can set them.
 */
using Newtonsoft.Json.Linq;

using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Tasks.Forms.Models;

public class FormIoProcessingResult
{
    public string Action { get; internal set; }

    public JObject Data { get; internal set; }

    public ErrorCode? ErrorCode { get; internal set; }

    public LocalizableMessage ErrorMessage { get; internal set; }
}
