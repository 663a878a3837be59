using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace UiPath.Shared
{
	/// <summary>
	/// Shares one COM application instance among callers through a counter guarded by a single-slot
	/// semaphore; the instance is quit or released when the count returns to zero.
	/// </summary>
	internal abstract class ComAppReferenceCountManager<TComApp, TComAppStartOptions, TComAppInitialState>:IRefCountManager where TComApp : class
	{
		/// <summary>
		/// HRESULTs that mark a cached proxy whose server process is gone or no longer answers.
		/// </summary>
		private const int RPC_S_CALL_FAILED = unchecked((int)0x800706be);
		private const int RPC_S_SERVER_UNAVAILABLE = unchecked((int)0x800706ba);
		private const int E_NOINTERFACE = unchecked((int)0x80004002);
		protected TComApp _comApplication;
		protected bool _alreadyOpened;
		protected TComAppInitialState _initialAppState;
		private int _numberOfUsagesOfTheCachedComObj;
		private System.Threading.CancellationTokenSource _tokenSource;
		private JobWrapper _jobWrapper;
		private readonly System.Threading.SemaphoreSlim _semaphore = new System.Threading.SemaphoreSlim(1, 1);
		private readonly bool _releaseComAfterQuit;

		protected ComAppReferenceCountManager() : this(true) { }


		protected ComAppReferenceCountManager(bool releaseComAfterQuit)
		{
			_releaseComAfterQuit = releaseComAfterQuit;
		}

		/// <summary>
		/// Last-chance release of the COM proxy; any failure is swallowed because a finalizer must
		/// not throw.
		/// </summary>
		~ComAppReferenceCountManager()
		{
			try { ReleaseAndClearComAppObject(); } catch (Exception) { }
		}

		/// <summary>
		/// The number of usages for the current instance. Always larger than 0. If &lt;= 0, the application is dead and cleared
		/// </summary>
		internal int ReferenceCount { get { return _numberOfUsagesOfTheCachedComObj; } }

		protected abstract TComApp AttachToOpenApplication();
		protected abstract TComApp StartNewApplication(TComAppStartOptions startOptions);
		protected abstract int TryGetHwnd(TComApp app);
		protected abstract int GetProcessIdFromWindowHwnd(int hwnd);
		protected abstract bool QuitApplicationIfNecessary(TComApp app, TComAppInitialState initialAppState);
		protected abstract TComAppInitialState GetInitialState(TComApp app);

		/// <summary>
		/// Tries to acquire an instance of the application. May create a new instance of the application. 
		/// Need to be called before calling <see cref="Release" /> or <see cref="Release(int)" />.
		/// If this method is not followed by a call to <see cref="Release" /> or <see cref="Release(int)" /> the application will be running until all running services are shutdown
		/// </summary>
		/// <param name="startOptions">The options for starting a new instance if no running instance could be attached</param>
		/// <param name="wasAlreadyRunning">True, if the acquired instance is an already running one. False if a new instance was started</param>
		/// <returns></returns>
		public TComApp StartOrAttach(TComAppStartOptions startOptions, out bool wasAlreadyRunning)
		{
			return StartOrAttach(startOptions, true, out wasAlreadyRunning);
		}

		/// <summary>
		/// Tries to acquire an instance of the application. May create a new instance of the application. 
		/// Need to be called before calling <see cref="Release" /> or <see cref="Release(int)" />.
		/// If this method is not followed by a call to <see cref="Release" /> or <see cref="Release(int)" /> the application will be running until all running services are shutdown
		/// </summary>
		/// <param name="startOptions">The options for starting a new instance if no running instance could be attached</param>
		/// <param name="killOnJobClose">True if the started instance should close when the owner process (so I.E. this process) quits or crashes</param>
		/// <param name="wasAlreadyRunning">True, if the acquired instance is an already running one. False if a new instance was started</param>
		/// <returns></returns>
		public TComApp StartOrAttach(TComAppStartOptions startOptions, bool killOnJobClose, out bool wasAlreadyRunning)
		{
			// A live cached instance has already been counted and any pending delayed close
			// cancelled.
			TComApp app = GetFromCacheAndExtend();

			// between c# 6 and 7 there are some changes in term of convention (or checking for null in particular) and because we cannot use override operator we should use it this way   
			if (!ReferenceEquals(app, null))
			{
				wasAlreadyRunning = _alreadyOpened;
				return app;
			}
			try
			{
				// The semaphore is taken inside the try, so if Wait throws the finally still
				// releases a slot it never took.
				_semaphore.Wait();
				if (!ReferenceEquals(_comApplication, null))
				{
					app = _comApplication;
					_numberOfUsagesOfTheCachedComObj++;
					wasAlreadyRunning = _alreadyOpened;
					return app;
				}
				app = AttachToOpenApplication();
				_initialAppState = GetInitialState(app);
				_alreadyOpened = true;
				_numberOfUsagesOfTheCachedComObj++;
			}
			catch
			{
				// Any failure to attach, including from GetInitialState, falls through to starting
				// a new instance.
				app = StartNewApplication(startOptions);
				int hwnd = TryGetHwnd(app);
				_initialAppState = GetInitialState(app);
				// A job is created for every started instance, so KillInstance later takes the job
				// path even when the process was not added.
				_jobWrapper = new JobWrapper();
				var processId = GetProcessIdFromWindowHwnd(hwnd);
				if (killOnJobClose)
				{
					_jobWrapper.AddProcess(processId);
				}
				_alreadyOpened = false;
				_numberOfUsagesOfTheCachedComObj++;
			}
			finally
			{
				try
				{
					_comApplication = app;
				}
				finally
				{
					_semaphore.Release();
				}
			}
			wasAlreadyRunning = _alreadyOpened;
			return app;
		}
		/// <summary>
		/// Tries to acquire an instance of the application. May create a new instance of the application. 
		/// Need to be called before calling <see cref="Release" /> or <see cref="Release(int)" />.
		/// If this method is not followed by a call to <see cref="Release" /> or <see cref="Release(int)" /> the application will be running until all running services are shutdown
		/// </summary>
		/// <returns></returns>
		public TComApp Attach()
		{
			// Unlike StartOrAttach, a failed attach propagates and no new instance is started.
			TComApp app = GetFromCacheAndExtend();

			// between c# 6 and 7 there are some changes in term of convention (or checking for null in particular) and because we cannot use override operator we should use it this way   
			if (!ReferenceEquals(app, null))
			{
				return app;
			}
			try
			{
				_semaphore.Wait();
				app = AttachToOpenApplication();
				_initialAppState = GetInitialState(app);
				_alreadyOpened = true;
				_numberOfUsagesOfTheCachedComObj++;
			}
			finally
			{
				try
				{
					_comApplication = app;
				}
				finally
				{
					_semaphore.Release();
				}
			}

			return app;
		}

		/// <summary>
		/// Releases the last acquired instance of the application. It requires a call to  <see cref="StartOrAttach(TComAppStartOptions, out bool)" /> or <see cref="StartOrAttach(TComAppStartOptions, bool, out bool)" />.
		/// If the counter of methods acquiring the control decreases to 0, the application will be closed instantly
		/// </summary>
		public void Release()
		{
			Release(0);
		}

		/// <summary>
		/// Releases the last acquired instance of the application. It requires a call to  <see cref="StartOrAttach(TComAppStartOptions, out bool)" /> or <see cref="StartOrAttach(TComAppStartOptions, bool, out bool)" />
		/// If the counter of methods acquiring the control decreases to 0, the application will be closed asynchronously after the <paramref name="delay"/> amount of time expires
		/// </summary>
		/// <param name="delay">The number of millisecond to wait before closing the application (can be 0 or negative)</param>
		public void Release(int delay)
		{
			try
			{
				_semaphore.Wait();
				// Extra releases are ignored, so the counter never goes below zero.
				if (_numberOfUsagesOfTheCachedComObj == 0) return;
				_numberOfUsagesOfTheCachedComObj = _numberOfUsagesOfTheCachedComObj - 1;
				if (_numberOfUsagesOfTheCachedComObj == 0)
				{
					// Each drop to zero gets a new token; GetFromCacheAndExtend cancels it when a
					// caller reacquires before the delay ends.
					_tokenSource = new System.Threading.CancellationTokenSource();
					var token = _tokenSource.Token;

					if (delay <= 0)
					{
						KillInstance();
					}
					else
					{
						// The delayed close runs outside the semaphore and takes it again in
						// LockThenKill.
						System.Threading.Tasks.Task.Factory.StartNew(async () =>
						{
							// Cancelling the token skips the continuation, so no close happens
							// after a reacquire.
							await System.Threading.Tasks.Task.Delay(delay, token).ContinueWith(t => { LockThenKill(token); }, token);
						}, token);
					}
				}
			}
			catch (System.Exception)
			{
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Closes any instance of the running app. Used in testing 
		/// </summary>
		internal void Reset()
		{
			try
			{
				_semaphore.Wait();
				// Clears state whatever the current count, so callers still holding the instance
				// are cut off.
				_numberOfUsagesOfTheCachedComObj = 0;
				_initialAppState = default(TComAppInitialState);
				_tokenSource = null;
				ReleaseAndClearComAppObject();

				if (_jobWrapper != null)
				{
					_jobWrapper.Dispose();
					_jobWrapper = null;
				}
			}
			finally
			{
				_semaphore.Release();
			}
		}

		private void ReleaseAndClearComAppObject()
		{
			// Only real COM objects are finally released; other instances stay referenced here.
			if (!ReferenceEquals(_comApplication, null) && System.Runtime.InteropServices.Marshal.IsComObject(_comApplication))
			{
				System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_comApplication);
				_comApplication = default(TComApp);
			}
		}

		private TComApp GetFromCacheAndExtend()
		{
			try
			{
				_semaphore.Wait();
				var app = _comApplication;
				// between c# 6 and 7 there are some changes in term of convention (or checking for null in particular) and because we cannot use override operator we should use it this way   
				if (ReferenceEquals(app, null))
				{
					return _comApplication;
				}

				// Reacquiring stops any pending delayed close before the counter rises.
				if (_tokenSource != null)
				{
					_tokenSource.Cancel();
					_tokenSource.Dispose();
					_tokenSource = null;
				}
				_numberOfUsagesOfTheCachedComObj = _numberOfUsagesOfTheCachedComObj + 1;
				try
				{
					// check if the application instance is dead or inactive
					TryGetHwnd(_comApplication);
				}
				catch (System.Runtime.InteropServices.COMException ex)
				{
					var hresult = ex.HResult;
					if (hresult == E_NOINTERFACE || hresult == RPC_S_SERVER_UNAVAILABLE || hresult == RPC_S_CALL_FAILED)
					{
						// A dead instance resets the count to zero and returns null, so the caller
						// attaches or starts afresh.
						_numberOfUsagesOfTheCachedComObj = 0;
						ReleaseAndClearComAppObject();
					}
				}
				catch (System.InvalidCastException ex)
				{
					// The HRESULT may come from a wrapped COMException or from the cast exception
					// itself.
					var hresult = (ex.InnerException as COMException)?.HResult ?? ex.HResult;
					if (hresult == E_NOINTERFACE || hresult == RPC_S_SERVER_UNAVAILABLE || hresult == RPC_S_CALL_FAILED)
					{
						_numberOfUsagesOfTheCachedComObj = 0;
						ReleaseAndClearComAppObject();
					}
				}
				catch (System.Runtime.InteropServices.InvalidComObjectException)
				{
					_numberOfUsagesOfTheCachedComObj = 0;
					ReleaseAndClearComAppObject();
				}
				return _comApplication;
			}
			finally
			{
				_semaphore.Release();
			}

		}

		private void LockThenKill(System.Threading.CancellationToken token)
		{
			try
			{
				_semaphore.Wait();
				// Checked under the lock so a reacquire that cancelled the token wins over the
				// delayed close.
				token.ThrowIfCancellationRequested();
				// Guards against a caller that reacquired without going through the cancelling
				// path.
				if (_numberOfUsagesOfTheCachedComObj > 0) return;
				KillInstance();
			}
			catch (System.OperationCanceledException)
			{
				// If the token was canceled, don't kill the instance.
				return;
			}
			catch (System.Exception)
			{
			}
			finally
			{
				_semaphore.Release();
			}
		}

		private void KillInstance()
		{
			try
			{
				bool quit = false;
				try
				{
					// Failure here leaves quit false, so the job's kill-on-close is disabled and
					// the process is left running.
					quit = QuitApplicationIfNecessary(_comApplication, _initialAppState);
				}
				catch (System.Exception) { /*ignore any error, must not fail in any situation, if the everything fails at least the app should be eventually released*/ }

				// these should not really happen, but this is defensive programming, should not fail in some cases
				if (!ReferenceEquals(_jobWrapper, null))
				{
					// A process this code started but did not quit is detached from the job, so
					// disposing the job does not kill it.
					if (!quit)
					{
						_jobWrapper.DisableKillOnJobClose();
					}
					_jobWrapper.Dispose();
					_jobWrapper = null;
					_comApplication = default(TComApp);
				}
				else if (!quit || (quit && _releaseComAfterQuit))
				{
					ReleaseAndClearComAppObject();
				}
			}
			catch (System.Exception) { /* ignore all exceptions because this is executed on a separate thread and must not fail in any case*/ }
			finally
			{
				// The cache is always cleared so the next acquisition never reuses the closed
				// instance.
				_comApplication = default(TComApp);
			}
		}
	}
}
