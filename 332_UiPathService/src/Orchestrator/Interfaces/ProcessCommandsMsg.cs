/*
 * Message types: ProcessCommandsMsg carries a sequence of robot commands as its value, and
 * DeviceUnknown carries no data.
 */
using System.Collections.Generic;
using UiPath.Service.Core;
using UiPath.Service.Orchestrator.Models;

namespace UiPath.Service.Orchestrator.Interfaces
{
	public class ProcessCommandsMsg : ValueMessage<IEnumerable<RobotCommand>>
	{
		public ProcessCommandsMsg(IEnumerable<RobotCommand> cmds)
			: base(cmds)
		{
		}
	}

	public class DeviceUnknown : IMessage
	{
		public DeviceUnknown()
		{
		}
	}
}
