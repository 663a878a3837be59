/*
 * Cross-process helpers that, on Windows, give the Everyone group full control over a named mutex
 * or a new file so processes under other accounts can share them; on other platforms they fall
 * back to plain creation. AcquireLock pairs with the mutex by holding it until the returned object
 * is disposed.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Nito.Disposables;

namespace UiPath.Robot.Core.Utilities;

public static class SystemOperations
{
    /// <summary>
    /// createdNew reports whether this call created the mutex rather than opening an existing one.
    /// </summary>
    public static Mutex CreateMutexForEveryone(string mutexName, out bool createdNew)
    {
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // Mutex ACLs are not supported on non-Windows.
            return new Mutex(false, mutexName, out createdNew);
        }

        MutexSecurity mutexSecurity = new MutexSecurity();
        mutexSecurity.SetAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow));

        return MutexAcl.Create(false, mutexName, out createdNew, mutexSecurity);
    }

    public static IDisposable AcquireLock(Mutex writeLock)
    {
        try
        {
            // Blocks with no timeout. Dispose the result on the acquiring thread, since only the
            // owning thread can release a mutex.
            writeLock.WaitOne();
        }
        catch (AbandonedMutexException)
        {
            // Ownership is still acquired when the previous owner exited without releasing.
        }
        return new Disposable(writeLock.ReleaseMutex);
    }

    public static void CreateFileForEveryone(string filePath)
    {
        // An existing file is left untouched, so its current permissions are kept.
        if (File.Exists(filePath))
        {
            return;
        }

        Directory.CreateDirectory(Path.GetDirectoryName(filePath));

        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // FileSecurity ACLs are not supported on non-Windows.
            using (File.Create(filePath))
            {
            }

            return;
        }

        var fileSecurity = new FileSecurity();
        var rule = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow);
        fileSecurity.AddAccessRule(rule);

        // Creates an empty file with the access rule applied at creation and closes it at once.
        using (new FileInfo(filePath).Create(FileMode.Create,
                   FileSystemRights.FullControl,
                   FileShare.None,
                   4096,
                   FileOptions.None,
                   fileSecurity))
        {
        }
    }
}
