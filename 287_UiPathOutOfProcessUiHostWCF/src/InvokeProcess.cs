/*
 * Loads an assembly from a file path, creates an instance of a named type through its
 * parameterless constructor, and runs a named method on the WPF dispatcher thread, handing back
 * its string result.
 */
using System;
using System.Reflection;
using System.Windows;

namespace UiPath.OutOfProcessUi.Host.WCF
{
    public class InvokeProcess : IInvokeProcess
    {
        private readonly Application _currentApplication;
        public InvokeProcess()
        {
            // Creates a WPF Application only when none exists, so Application.Current is set for
            // the dispatcher call below.
            if (Application.Current == null)
            {
                _currentApplication = new Application();
            }
        }

        public string InvokeMethodOutOfProcess(string assemblyPath, string fullyQualifiedClassName, string methodName, string parameterJson)
        {
            string response = string.Empty;
            Assembly importDynamicDll = Assembly.LoadFile(assemblyPath);
            Type readDynamicDllType = importDynamicDll.GetType(fullyQualifiedClassName);
            var TheObject = Activator.CreateInstance(readDynamicDllType);

            Application.Current.Dispatcher.Invoke(() =>
            {
                // The target method receives two arguments, null and the JSON string, and its
                // return must be a string or null.
                response = (string) readDynamicDllType.GetMethod(methodName).Invoke(TheObject, new object[] {null, parameterJson });
            });
            return response;
        }
    }
}
