/*
 * Loads an assembly by path, creates an instance of a named class and calls one of its methods on
 * the WPF dispatcher thread with JSON input, returning its string result. The constructor makes
 * sure a WPF Application exists so that dispatcher is available.
 */
using System;
using System.Reflection;
using System.Windows;

namespace UiPath.OutOfProcessUi.ServerHost
{
    public class InvokeProcess : IInvokeProcess
    {
        /*
        * This class is responsible in creating the singleton 'Application' per AppDomain.
        */
        #region Private Fields

        private readonly Application _currentApplication;

        #endregion

        #region CTOR

        public InvokeProcess()
        {
            if (Application.Current == null)
            {
                _currentApplication = new Application();
            }
        }

        #endregion

        public string InvokeMethodOutOfProcess(string assemblyPath, string fullyQualifiedClassName,
            string methodName, string parameterJson)
        {
            var result = string.Empty;

            Assembly assembly = Assembly.LoadFile(assemblyPath);

            Type type = assembly.GetType(fullyQualifiedClassName);

            object instance = Activator.CreateInstance(type);

            Application.Current.Dispatcher.Invoke(() => {
                // The method must take two parameters, receiving null first and the JSON second,
                // and must return a string; otherwise reflection or the cast throws.
                result = (string)type.GetMethod(methodName).Invoke(instance, new object[] { null, parameterJson });
            });

            return result;
        }
    }
}
