/*
 * Shows modal windows so that, for each key, only one is open at a time. The static map links a
 * key to the window now showing. A repeat call with the same key activates that window instead of
 * opening another one.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace UiPath.Agent.Services
{
    public class SingleInstanceWindowManager
    {
        /// <summary>
        /// Static, so all callers share it across the whole process.
        /// </summary>
        private static IDictionary<string, Window> _windowsByKey = new Dictionary<string, Window>();

        public static bool? ShowSingle(string singleInstanceKey, Func<Window> windowCreatorFunc)
        {
            // Passes the dialog result through unchanged.
            return ShowSingle(singleInstanceKey, windowCreatorFunc, (w, ret) => ret);
        }

        public static TResult ShowSingle<TWindow, TResult>(string singleInstanceKey, Func<TWindow> windowCreatorFunc, Func<TWindow, bool?, TResult> returnValueFunc) where TWindow : Window
        {
            // A live window for the key is brought to the front, and the call returns default
            // (null for bool?) without showing anything.
            if (Activate(singleInstanceKey))
            {
                return default;
            }

            try
            {
                var window = windowCreatorFunc();
                Register(singleInstanceKey, window);

                // ShowDialog blocks until the window closes, so the entry stays registered for
                // exactly the dialog's lifetime.
                var result = window.ShowDialog();
                return returnValueFunc(window, result);
            }
            finally
            {
                // In finally, so the key is freed even if creating or showing the window throws.
                Unregister(singleInstanceKey);
            }
        }

        private static bool Activate(string key)
        {
            // A null or empty key is never tracked, so such calls always open a new window.
            return !string.IsNullOrEmpty(key) && _windowsByKey.TryGetValue(key, out var window) && window.Activate();
        }

        private static void Register(string key, Window window)
        {
            if (!string.IsNullOrEmpty(key))
            {
                _windowsByKey[key] = window;
            }
        }

        private static void Unregister(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                _windowsByKey.Remove(key);
            }
        }
    }
}
