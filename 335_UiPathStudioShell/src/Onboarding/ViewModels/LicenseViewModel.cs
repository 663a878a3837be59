/*
 * Hosts the onboarding wizard dialog. It picks the first page from the onboarding mode, keeps
 * visited pages on a stack, and exposes Next, Back, Left and Copy commands bound to the current
 * page. Setting CurrentPage derives CurrentPageVM from the view's DataContext, which rewires the
 * page events and makes this object the page's Parent. Next lets the page finish its work and then
 * pushes the page it returns; Left pushes the page's alternative page; Back pops to the previous
 * page. A null page from Next or Left closes the dialog. Initialize must run after construction so
 * the commands exist before the first page is set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Shared.Threading;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Wrappers;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shared.ViewModels;
using UiPath.Studio.Shell.Onboarding.Views;
using UiPath.Studio.Shell.ShellApplication;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
	public class LicenseViewModel : DialogViewModelBase
	{
		private readonly Func<ActivateLicensePageViewModel> _activateLicensePageVMFunc;
		private readonly Func<MultiSelectionPage> _multiSelectionPageFunc;
		private readonly Func<SignInViewModel> _signInViewModelFunc;
		private readonly Func<ProfileSelectionViewModel> _profileSelectionVMFunc;
		private readonly Func<SignInView> _signingInViewFunc;
		private readonly Func<ConnectToOrchestratorView> _connectToOrchestratorFunc;
		private readonly Func<ConnectToOrchestratorViewModel> _connectToOrchestratorVMFunc;
		private readonly ISplashScreenService _splashScreenService;
		private readonly IAppLauncherService _appLauncherService;
		/// <summary>
		/// Records whether the splash screen was visible when the wizard opened, so Close can show
		/// it again.
		/// </summary>
		private readonly bool _wasShowingSplashScreen;
		/// <summary>
		/// Pages in visit order, with the current page on top; Back needs at least two entries.
		/// </summary>
		private readonly Stack<IPageControl> _pageStack = new Stack<IPageControl>();
		private string _exceptionMessage;
		private string _exceptionDetails;
		private bool _isWarning;
		private TaskCommand<EventArgs> _backCommand;
		private TaskCommand<EventArgs> _nextCommand;
		private TaskCommand<EventArgs> _leftCommand;
		private IPageControl _currentPage;
		private LicensePageViewModel _currentPageVM;
		private const string LicenseActivationHelpLink = "https://docs.product.example/studio/lang-{0}/v20{1}/docs/about-licensing";
		public string ExceptionMessage
		{
			get
			{
				return _exceptionMessage;
			}
			set
			{
				_exceptionMessage = value;
				OnPropertyChanged("ExceptionMessage");
			}
		}
		public OnboardingMode CurrentMode { get; }
		public string ExceptionDetails
		{
			get
			{
				return _exceptionDetails;
			}
			set
			{
				_exceptionDetails = value;
				OnPropertyChanged("ExceptionDetails");
			}
		}
		public bool IsWarning
		{
			get
			{
				return _isWarning;
			}
			set
			{
				this.SetIfChanged(value, ref _isWarning, "IsWarning");
			}
		}
		public LicenseViewModel(Func<ActivateLicensePageViewModel> activateLicensePageVMFunc, Func<MultiSelectionPage> multiSelectionPageFunc, Func<ProfileSelectionViewModel> profileSelectionVMFunc, Func<SignInViewModel> signInViewModelFunc, Func<SignInView> signingInViewFunc, Func<ConnectToOrchestratorView> connectToOrchestratorFunc, Func<ConnectToOrchestratorViewModel> connectToOrchestratorVMFunc, ISplashScreenService splashScreenService, IAppLauncherService appLauncherService, ICommandFactory commandFactory, OnboardingMode currentMode)
			: base(commandFactory)
		{
			_activateLicensePageVMFunc = activateLicensePageVMFunc;
			_signInViewModelFunc = signInViewModelFunc;
			_profileSelectionVMFunc = profileSelectionVMFunc;
			_signingInViewFunc = signingInViewFunc;
			_connectToOrchestratorFunc = connectToOrchestratorFunc;
			_connectToOrchestratorVMFunc = connectToOrchestratorVMFunc;
			_multiSelectionPageFunc = multiSelectionPageFunc;
			_splashScreenService = splashScreenService;
			_appLauncherService = appLauncherService;
			CurrentMode = currentMode;
			// The splash screen stays hidden while the wizard is shown, and Close restores it.
			_wasShowingSplashScreen = splashScreenService.IsVisible;
			if (_wasShowingSplashScreen)
			{
				_splashScreenService.Hide();
			}
		}
		public void Initialize()
		{
			// Commands must exist first, because page initialization can read BackCommand or raise
			// navigation changes that call RaiseCanExecuteChanged on them.
			InitializeCommands();
			SetCurrentPage();
		}
		private void SetCurrentPage()
		{
			IPageControl pageControl;
			// Profiles must match exactly, but SignIn is tested as a flag, so any mode containing
			// SignIn (other than exactly Profiles) opens sign-in. Any mode left unmatched opens
			// license activation.
			if (CurrentMode == OnboardingMode.Profiles)
			{
				MultiSelectionPage multiSelectionPage = _multiSelectionPageFunc();
				multiSelectionPage.DataContext = _profileSelectionVMFunc();
				pageControl = multiSelectionPage;
			}
			else if (CurrentMode.HasFlag(OnboardingMode.SignIn))
			{
				SignInView signInView = _signingInViewFunc();
				signInView.DataContext = _signInViewModelFunc();
				pageControl = signInView;
			}
			else if (CurrentMode == OnboardingMode.ConnectToOrchestrator)
			{
				ConnectToOrchestratorView connectToOrchestratorView = _connectToOrchestratorFunc();
				connectToOrchestratorView.DataContext = _connectToOrchestratorVMFunc();
				pageControl = connectToOrchestratorView;
			}
			else
			{
				MultiSelectionPage multiSelectionPage = _multiSelectionPageFunc();
				multiSelectionPage.DataContext = _activateLicensePageVMFunc();
				pageControl = multiSelectionPage;
			}
			CurrentPage = pageControl;
			// Page initialization starts without waiting, and the first page becomes the bottom of
			// the stack.
			CurrentPageVM.Initialize().DoNotAwait();
			_pageStack.Push(CurrentPage);
		}
		private void InitializeCommands()
		{
			BackCommand = _commandFactory.CreateTaskCommand<EventArgs>(BackExecute, BackCanExecute);
			NextCommand = _commandFactory.CreateTaskCommand<EventArgs>(NextExecute, NextCanExecute);
			LeftCommand = _commandFactory.CreateTaskCommand<EventArgs>(LeftExecute, LeftCanExecute);
			CopyCommand = _commandFactory.CreateCommand(CopyExecute);
		}
		private bool NextCanExecute(EventArgs args)
		{
			if (CurrentPageVM != null && !CurrentPageVM.IsBusy)
			{
				return CurrentPageVM.CanGetNextPage();
			}
			return false;
		}
		private async Task NextExecute(EventArgs args)
		{
			await Next(args);
			Keyboard.ClearFocus();
		}
		private bool LeftCanExecute(EventArgs args)
		{
			if (CurrentPageVM != null && !CurrentPageVM.IsBusy)
			{
				return CurrentPageVM.CanGetLeftPage();
			}
			return false;
		}
		private async Task LeftExecute(EventArgs args)
		{
			await Left(args);
			Keyboard.ClearFocus();
		}
		private async Task Left(EventArgs args)
		{
			// The error banner is cleared unless the caller passes OnboardingWizardEventArgs with
			// PersistError set.
			if ((args as OnboardingWizardEventArgs)?.PersistError != true)
			{
				ExceptionMessage = null;
			}
			IPageControl pageControl = CurrentPageVM?.GetLeftPage();
			if (pageControl == null)
			{
				Close();
			}
			else
			{
				// ReplaceCurrentPage swaps the top entry, so Back skips the replaced page; for
				// example, [A, B] replaced by C becomes [A, C].
				if (args is OnboardingWizardEventArgs { ReplaceCurrentPage: not false } && _pageStack.Count > 0)
				{
					_pageStack.Pop();
				}
				_pageStack.Push(pageControl);
				CurrentPage = pageControl;
				CurrentPageVM.Initialize().DoNotAwait();
			}
			// Re-queries all three commands against the new current page.
			CurrentPageVM_PageNavigationChanged(this, EventArgs.Empty);
		}
		private void CopyExecute()
		{
			RetriableClipboard.SetText(ExceptionDetails);
		}
		private async Task Next(EventArgs args)
		{
			if ((args as OnboardingWizardEventArgs)?.PersistError != true)
			{
				ExceptionMessage = null;
			}
			// A false result leaves the page and the stack unchanged and keeps any error the page
			// reported.
			if (!await CurrentPageVM?.TryNavigateAway())
			{
				return;
			}
			IPageControl pageControl = CurrentPageVM?.GetNextPage();
			if (pageControl == null)
			{
				Close();
			}
			else
			{
				if (args is OnboardingWizardEventArgs { ReplaceCurrentPage: not false } && _pageStack.Count > 0)
				{
					_pageStack.Pop();
				}
				_pageStack.Push(pageControl);
				CurrentPage = pageControl;
				CurrentPageVM.Initialize().DoNotAwait();
			}
			CurrentPageVM_PageNavigationChanged(this, EventArgs.Empty);
		}
		private void Close()
		{
			// Clears the message, restores the splash screen if the wizard hid it, then requests
			// dialog close with true.
			ExceptionMessage = null;
			if (_wasShowingSplashScreen)
			{
				_splashScreenService.Show();
			}
			RequestClose(true);
		}
		private bool BackCanExecute(EventArgs args)
		{
			if (CurrentPageVM == null)
			{
				return false;
			}
			// Requires at least two stacked pages, so Back never pops the first one.
			if (!CurrentPageVM.IsBusy && CurrentPageVM.CanGetBackPage() && _pageStack.Count > 1)
			{
				return true;
			}
			return false;
		}
		private async Task BackExecute(EventArgs args)
		{
			await Back(args);
			Keyboard.ClearFocus();
		}
		private Task Back(EventArgs args)
		{
			if ((args as OnboardingWizardEventArgs)?.PersistError != true)
			{
				ExceptionMessage = null;
			}
			// Drops the current page and shows the one below it without initializing it again; for
			// example, [A, B, C] becomes [A, B] with B shown.
			_pageStack.Pop();
			IPageControl pageControl = _pageStack.Peek();
			if (pageControl != null)
			{
				CurrentPage = pageControl;
			}
			// At this point _currentPageVM is the revealed page, so a multi-select page gets its
			// selection reset and the wizard's warning flag cleared.
			MultiSelectViewModel multiSelectViewModel = _currentPageVM as MultiSelectViewModel;
			if (multiSelectViewModel != null)
			{
				multiSelectViewModel.ResetSelection();
			}
			if (multiSelectViewModel != null)
			{
				multiSelectViewModel.Parent.IsWarning = false;
			}
			CurrentPageVM_PageNavigationChanged(this, EventArgs.Empty);
			return Task.CompletedTask;
		}
		public IPageControl CurrentPage
		{
			get
			{
				return _currentPage;
			}
			set
			{
				this.SetIfChanged(value, ref _currentPage, "CurrentPage");
				// Each page change rebinds CurrentPageVM from the view's DataContext; a
				// DataContext that is not a LicensePageViewModel gives null, which the setter
				// ignores.
				CurrentPageVM = _currentPage.DataContext as LicensePageViewModel;
			}
		}
		public LicensePageViewModel CurrentPageVM
		{
			get
			{
				return _currentPageVM;
			}
			set
			{
				// Unhooks the previous page only when a different non-null page replaces it, so
				// reassigning the same page does not subscribe its handlers twice.
				if (_currentPageVM != null && value != null && value != _currentPageVM)
				{
					_currentPageVM.PageNavigationChanged -= CurrentPageVM_PageNavigationChanged;
					_currentPageVM.PageNavigateNextRequested -= CurrentPageVM_NavigateNextRequested;
					_currentPageVM.PageNavigateBackRequested -= CurrentPageVM_NavigateBackRequested;
					_currentPageVM.PageNavigateLeftRequested -= CurrentPageVM_NavigateLeftRequested;
					_currentPageVM.Parent = null;
				}
				if (_currentPageVM != value && value != null)
				{
					_currentPageVM = value;
					// Parent must be set before the page runs Initialize or shows errors, since
					// both read it.
					_currentPageVM.Parent = this;
					_currentPageVM.PageNavigationChanged += CurrentPageVM_PageNavigationChanged;
					_currentPageVM.PageNavigateNextRequested += CurrentPageVM_NavigateNextRequested;
					_currentPageVM.PageNavigateBackRequested += CurrentPageVM_NavigateBackRequested;
					_currentPageVM.PageNavigateLeftRequested += CurrentPageVM_NavigateLeftRequested;
					OnPropertyChanged("CurrentPageVM");
				}
			}
		}
		private void CurrentPageVM_PageNavigationChanged(object sender, EventArgs e)
		{
			NextCommand.RaiseCanExecuteChanged();
			BackCommand.RaiseCanExecuteChanged();
			LeftCommand.RaiseCanExecuteChanged();
		}
		private void CurrentPageVM_NavigateBackRequested(object sender, EventArgs e)
		{
			// Navigation started by a page passes through the same CanExecute checks as the
			// buttons.
			if (BackCanExecute(e))
			{
				BackExecute(e);
			}
		}
		private async void CurrentPageVM_NavigateNextRequested(object sender, EventArgs e)
		{
			if (NextCanExecute(e))
			{
				await NextExecute(e);
			}
		}
		private async void CurrentPageVM_NavigateLeftRequested(object sender, EventArgs e)
		{
			if (LeftCanExecute(e))
			{
				await LeftExecute(e);
			}
		}
		public TaskCommand<EventArgs> BackCommand
		{
			get
			{
				return _backCommand;
			}
			protected set
			{
				this.SetIfChanged(value, ref _backCommand, "BackCommand");
			}
		}
		public TaskCommand<EventArgs> NextCommand
		{
			get
			{
				return _nextCommand;
			}
			protected set
			{
				this.SetIfChanged(value, ref _nextCommand, "NextCommand");
			}
		}
		public TaskCommand<EventArgs> LeftCommand
		{
			get
			{
				return _leftCommand;
			}
			protected set
			{
				this.SetIfChanged(value, ref _leftCommand, "LeftCommand");
			}
		}
		public Command CopyCommand { get; private set; }
		private void OpenLink(string link)
		{
			_appLauncherService.LaunchProcess(link, true, null);
		}
		public void OpenHelp()
		{
			// UrlHelper fills in the help address template before it is launched.
			string helpUrl = UrlHelper.GetHelpUrl(LicenseActivationHelpLink);
			OpenLink(helpUrl);
		}
	}
}
