/*
 * Data holder for one argument's name, type, default presence and required flag.
 */
using System;

namespace UiPath.Activities.System.Workflow.ViewModels
{
	internal class ArgumentDto
	{
		public string Name { get; set; }

		public Type Type { get; set; }

		public bool HasDefault { get; set; }

		public bool Required { get; set; }
	}
}
