/*
 * Acts as the Burn bootstrapper application. Run builds a MEF container from this assembly, adds
 * this object and the engine as exports, and holds a global named mutex keyed by the bootstrapper
 * data Id, so a second copy reports the conflict and stops. Inside the mutex it creates the main
 * window, starts detection, shows the window only for full or passive display, and blocks in the
 * dispatcher loop until the window closes; after that the engine is told to quit. The same object
 * serves as IInteractionService and moves dialog and busy-indicator calls onto the window's UI
 * thread.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using UiPath.Bootstrapper.UI;
using UiPath.Bootstrapper.UI.BurnIntegration;
using UiPath.Bootstrapper.UI.Components;
using UiPath.Bootstrapper.UI.Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UiPath.Bootstrapper.UI.Localization;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Threading;

namespace WellaVan.UI
{
	public class UiPathBA : BootstrapperApplication, IInteractionService
	{
		private const string MutexPrefix = @"Global\WellaVan";
		private MainWindow _mainWindow;
		private IntPtr _mainWindowHandle;

		public static string BootstrapperTempDirectory
		{
			get
			{
				// Returns the folder that holds the executing assembly.
				return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			}
		}

		protected override void Run()
		{
			try
			{
				using (var container = SetupCompositionContainer())
				{
					RunInMutex
					(
						GetMutexName(container),
						() =>
						{
							// This handler is registered for every Button in the process, and a
							// click on a default button moves keyboard focus to that button.
							EventManager.RegisterClassHandler(
								typeof(Button), ButtonBase.ClickEvent,
								new RoutedEventHandler(FocusOnDefaultButtonClickHandler));

							_mainWindow = container.GetExportedValue<Window>("MainWindow") as MainWindow;
							// The handle is created up front, so GetMainWindowHandle has a value
							// even when the window is never shown.
							_mainWindowHandle = (new System.Windows.Interop.WindowInteropHelper(_mainWindow)).EnsureHandle();

							// Detection results arrive through engine events rather than as a
							// return value.
							Engine.Detect();

							if (Command.Display == Display.Full || Command.Display == Display.Passive)
							{
								_mainWindow.WindowState = WindowState.Minimized;
								_mainWindow.Show();
								_mainWindow.WindowState = WindowState.Normal;
							}

							// This blocks until the dispatcher is shut down, which MainWindow does
							// from its Closed handler; Run then continues to Engine.Quit(0).
							System.Windows.Threading.Dispatcher.Run();
						}
					);

					// This is also reached when another instance holds the mutex, because
					// RunInMutex then returns without running the action.
					Engine.Quit(0);
				}
			}
			catch (Exception ex)
			{
				Engine.Log(LogLevel.Error, ex.Message);

				if (Command.Display == Display.Full || Command.Display == Display.Passive)
				{
					DialogBox.Prompt(_mainWindow, Resources.Unexpected_Error, DialogBoxType.Error, DialogBoxButtons.OkLogs);
					Engine.Log(LogLevel.Error, $"{ex.Message} --- {ex.StackTrace}");
				}

				// The exception's HRESULT is passed as the exit code.
				Engine.Quit(ex.HResult);
			}
		}

		private void FocusOnDefaultButtonClickHandler(object sender, RoutedEventArgs e)
		{
			if (sender is Button buttonClicked && buttonClicked.IsDefault)
			{
				buttonClicked.Focus();
			}
		}

		public void ShowMessageBox(Func<string> getMessage, DialogBoxType type = DialogBoxType.Info, DialogBoxButtons buttons = DialogBoxButtons.Ok)
		{
			// The message factory runs on the UI thread, and the dialog result is discarded.
			this.RunOnUIThread(() =>
			{
				return DialogBox.Prompt(_mainWindow, getMessage(), type, buttons);
			});
		}

        public void ShowMessageBox(string message, DialogBoxType type = DialogBoxType.Info)
        {
            this.RunOnUIThread(() =>
            {
                return DialogBox.Prompt(_mainWindow, message, type, DialogBoxButtons.Ok);
            });
        }

        public bool ShowYesNoMessageBox(Func<string> getMessage, DialogBoxType type = DialogBoxType.Info, DialogBoxButtons buttons = DialogBoxButtons.YesNo)
		{
			return this.RunOnUIThread(() =>
			{
				return DialogBox.Prompt(_mainWindow, getMessage(), type, buttons);
			});
		}

		public bool ShowYesNoMessageBox(Func<string> getHeader, Func<string> getMessage, DialogBoxType type = DialogBoxType.Info, DialogBoxButtons buttons = DialogBoxButtons.YesNo)
		{
			return this.RunOnUIThread(() =>
			{
				return DialogBox.Prompt(_mainWindow, getHeader(), getMessage(), type, buttons);
			});
		}

		public string ShowFileSelector()
		{
			var dialog = new Microsoft.Win32.OpenFileDialog
			{
				DefaultExt = ".json",
				Filter = "Configuration file|*.json",
			};

			// A cancelled dialog gives false and a closed one gives null, and both lead to
			// returning null.
			if (dialog.ShowDialog(_mainWindow).GetValueOrDefault(false))
			{
				return dialog.FileName;
			}

			return null;
		}

		public void CloseUIAndExit()
		{
			// The close is queued asynchronously, so this returns at once, and the window's
			// Closing handler can still cancel the close while the view model is busy.
			this._mainWindow.Dispatcher.BeginInvoke(new Action(() => _mainWindow.Close()));
		}

		public void RunOnUIThread(Action uiThreadAction)
		{
			if (uiThreadAction == null)
			{
				return;
			}

			// The action runs directly when the caller is already on the UI thread; otherwise
			// Invoke blocks the caller until it finishes. _mainWindow must already be assigned,
			// which happens inside Run.
			if (this._mainWindow.Dispatcher.CheckAccess())
			{
				uiThreadAction();
			}
			else
			{
				this._mainWindow.Dispatcher.Invoke(uiThreadAction);
			}
		}

		public T RunOnUIThread<T>(Func<T> uiThreadAction)
		{
			if (uiThreadAction == null)
			{
				// A null delegate yields default(T), for example false for the yes/no prompts.
				return default(T);
			}

			if (this._mainWindow.Dispatcher.CheckAccess())
			{
				return uiThreadAction();
			}
			else
			{
				return this._mainWindow.Dispatcher.Invoke(uiThreadAction);
			}
		}

		public IntPtr GetMainWindowHandle() => this._mainWindowHandle;

		public void ShowBusyIndicator(string displayText)
		{
			this.RunOnUIThread(() =>
			{
				_mainWindow?.ShowBusyIndicator(displayText);
			});
		}

		public void HideBusyIndicator()
		{
			this.RunOnUIThread(() =>
			{
				_mainWindow?.HideBusyIndicator();
			});
		}


		private string GetMutexName(CompositionContainer c)
		{
			var bootstrapperData = c.GetExportedValue<BootstrapperApplicationData>().Data;
			// For example, an Id of abc gives Global\WellaVan-abc, and the Global prefix places
			// the mutex in the namespace shared by all sessions.
			return $@"{MutexPrefix}-{bootstrapperData.Id}";
		}

		private void RunInMutex(string mutexName, Action actionToRun)
		{
			var ms = new MutexSecurity();
			// Everyone is granted Modify and Synchronize, so processes running as other users can
			// open the same mutex.
			ms.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
			MutexRights.Modify | MutexRights.Synchronize,
			AccessControlType.Allow));

			using (var mutex = new Mutex(false, mutexName, out var createdNew, ms))
			{
				// Another process already created the mutex. _mainWindow is still unassigned here,
				// because it is set inside the action that is skipped.
				if (!createdNew)
				{
					Engine.CloseSplashScreen();
					if (Command.Display == Display.Full || Command.Display == Display.Passive)
					{
						DialogBox.Prompt(
							owner: _mainWindow,
							message: Resources.InstanceAlreadyRunning,
							type: DialogBoxType.Error,
							buttons: DialogBoxButtons.Ok);
					}

					return;
				}

				actionToRun?.Invoke();
			}
		}

		private CompositionContainer SetupCompositionContainer()
		{
			var catalog = new AssemblyCatalog(Assembly.GetExecutingAssembly());
			var container = new CompositionContainer(catalog);
			// These exports let parts in the catalog import the application, the engine and the
			// interaction service; the caller owns and disposes the container.
			container.ComposeExportedValue((BootstrapperApplication)this);
			container.ComposeExportedValue(Engine);
			container.ComposeExportedValue<IInteractionService>(this);
			return container;
		}
	}
}
