/*
 * Optional navigation arguments that replace the stacked page and keep the error message.
 */
using System;
namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
	public class OnboardingWizardEventArgs : EventArgs
	{
		public bool ReplaceCurrentPage { get; set; }
		public bool PersistError { get; set; }
	}
}
