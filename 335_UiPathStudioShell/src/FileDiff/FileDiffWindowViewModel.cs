/*
 * Holds the state a file-diff window binds to: the diff element, an info-bar message, action
 * buttons, save and cancel commands, and whether saving is enabled.
 */
using System.Collections.ObjectModel;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Shell.FileDiff;

public sealed class FileDiffWindowViewModel : NotifyPropertyChangedImpl
{
	public System.Windows.UIElement DiffContent
	{
		get;
		set;
	}
	public string InfoBarMessage
	{
		get;
		set;
	}
	public ObservableCollection<ActionControlDescription> Buttons
	{
		get;
		set;
	}
	public Command SaveCommand
	{
		get;
		set;
	}
	public Command CancelCommand
	{
		get;
		set;
	}
	public bool IsSaveEnabled
	{
		get;
		set;
	}
}
