/*
 * Hosts the installer wizard as a WPF window that MEF exports under the name "MainWindow", with
 * the view model injected through the importing constructor and used as the DataContext. A change
 * or uninstall request starts the wizard on its second page instead of the first. Closing is
 * cancelled while the view model reports busy, and key presses are swallowed while the busy
 * spinner is visible. Once the window has closed, its dispatcher is shut down, which ends the
 * message loop that runs it.
 */
using ActiproSoftware.Windows.Controls.Wizard;
using System;
using System.ComponentModel;
using UiPath.Bootstrapper.UI;
using UiPath.Bootstrapper.UI.Components;
using UiPath.Bootstrapper.UI.Extensions;
using System.Windows;
using System.Windows.Markup;
using System.ComponentModel.Composition;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows.Interop;
using WellaVan.UI.ViewModels;

namespace WellaVan.UI
{
	[Export("MainWindow", typeof(Window))]
	public partial class MainWindow : Window, IComponentConnector
	{
		private IntPtr _windowHandle = IntPtr.Zero;
		/// <summary>
		/// The handle is created on first read, and EnsureHandle creates the native window even if
		/// it has not been shown yet.
		/// </summary>
		public IntPtr WindowHandle
		{
			get
			{
				if (_windowHandle == IntPtr.Zero)
				{
					_windowHandle = new WindowInteropHelper(this).EnsureHandle();
				}

				return _windowHandle;
			}
		}

		public MainWindow()
		{
			ExternalLicenses.RegisterActipro();

			InitializeComponent();

			Closed += (sender, e) => Dispatcher.InvokeShutdown();
			// On every activation, hides the caption text and icon when desktop composition is on.
			Activated += (sender, e) => SetWindowThemeAttribute(false, false);
			Closing += MainWindow_Closing;
		}

		private void MainWindow_Closing(object sender, CancelEventArgs e)
		{
			if (DataContext is IClosing closing)
			{
				// This is checked again on every close attempt, so the window closes once IsBusy
				// turns false.
				e.Cancel = closing.IsBusy;
			}
		}

		[ImportingConstructor]
		public MainWindow(MainWindowViewModel mainWindowVm) : this()
		{
			DataContext = mainWindowVm;

			WindowStartupLocation = WindowStartupLocation.CenterScreen;

			if (mainWindowVm.IsUninstallRequest || mainWindowVm.IsChangeRequest)
			{
				// choose the product selection page directly on change or uninstall
				wizard.SetSelectedIndex(1, WizardPageSelectionFlags.UpdatePreviousPageIfAlreadyFullyVisited);
			}
		}

		private void SetWindowThemeAttribute(bool showCaption, bool showIcon)
		{
			var compositionEnabled = NativeMethods.DwmIsCompositionEnabled();

			WTA_OPTIONS method = new WTA_OPTIONS
			{
				dwMask = WTNCA.NODRAWCAPTION | WTNCA.NODRAWICON
			};

			if (compositionEnabled)
			{
				if (!showCaption)
					method.dwFlags |= WTNCA.NODRAWCAPTION;
				if (!showIcon)
					method.dwFlags |= WTNCA.NODRAWICON;
			}

			NativeMethods.SetWindowThemeAttribute(
				WindowHandle, WINDOWTHEMEATTRIBUTETYPE.WTA_NONCLIENT,
				ref method, 8);
		}

		private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
			}
			catch (Exception)
			{
				// don't break the user experience
			}
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Marking the key as handled stops it from reaching the wizard while the spinner is
			// visible.
			e.Handled = busySpinner.Visibility == Visibility.Visible;
		}

		public void ShowBusyIndicator(string displayText)
		{
			if (!string.IsNullOrWhiteSpace(displayText))
			{
				busySpinner.DisplayText = displayText;
			}

			busySpinner.Visibility = Visibility.Visible;
		}

		public void HideBusyIndicator()
		{
			busySpinner.Visibility = Visibility.Collapsed;
		}
	}
}
