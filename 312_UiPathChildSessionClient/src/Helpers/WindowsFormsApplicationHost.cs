/*
 * Runs a Windows Forms message loop on a dedicated background STA thread and exposes a
 * TaskScheduler bound to that loop, so callers can queue work onto it. The constructor returns
 * only once the scheduler exists, and disposing ends the loop and joins the thread.
 */
#nullable enable
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using UiPath.ChildSession.Client.UI;
using UiPath.Shared;
using UiPath.Shared.Threading;

namespace UiPath.ChildSession.Client.Helpers;

public sealed class WindowsFormsApplicationHost : IDisposable
{
    private readonly Thread _thread;

    public TaskScheduler? Scheduler { get; private set; }
    
    public WindowsFormsApplicationHost()
    {
        try
        {
            Application.SetCompatibleTextRenderingDefault(false);
        }
        catch (Exception ex)
        {
            ex.Trace(nameof(WindowsFormsApplicationHost));
        }
        
        using var schedulerInitialized = new ManualResetEvent(false);
        _thread = new Thread(() =>
        {
            var hiddenForm = new HiddenForm();
            // Captured after HiddenForm is created, since creating the first control installs the
            // Windows Forms synchronization context this scheduler posts to.
            Scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            
            schedulerInitialized.Set();
            
            Application.Run(hiddenForm);
        });
            
        _thread.SetApartmentState(ApartmentState.STA);
        _thread.IsBackground = true;
        _thread.Name = "WindowsFormsAppHost";                
        _thread.Start();
        
        // Blocks until Scheduler is set, so it is non-null once the constructor returns.
        schedulerInitialized.WaitOne();
    }
    
    public void Dispose()
    {
        // Application.ExitThread ends only the message loop of the thread it runs on, hence it is
        // handed to Scheduler before Join waits.
        Scheduler?.Run(Application.ExitThread);
        _thread.Join();
    }
}
