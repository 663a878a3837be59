/*
 * Serves as the base for workflow activities whose implementation tree comes from the abstract
 * BuildTree method. The relative-path constructor wraps that tree so the process current directory
 * points to a path beside the activity's assembly while the tree runs, and is restored when it
 * completes or faults. It also keeps an activity-to-id-ref map, a name-keyed reference cache, and
 * an AddRange helper for collections.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.Diagnostics;
using System.IO;

namespace UiPath.ActivityCompiler.Runtime
{
    public abstract class GeneratedActivity : Activity
    {
        private readonly Dictionary<string, object> _references = new Dictionary<string, object>();
        internal Dictionary<object, string> IdRefDictionary { get; } = new Dictionary<object, string>();

        protected abstract Activity BuildTree();

        protected GeneratedActivity()
        {
            // BuildTree is passed as a delegate, so it runs when the workflow runtime asks for the
            // implementation, not during construction.
            Implementation = BuildTree;
        }

        protected GeneratedActivity(string relativePath)
        {
            string assemblyLocation = GetType().Assembly.Location;
            // If the assembly is at C:\bin\A.dll and relativePath is "data", this yields
            // C:\bin\data; a rooted relativePath is returned as is.
            string currentDir = Path.Combine(Path.GetDirectoryName(assemblyLocation)!, relativePath);
            Implementation = () => new CurrentDirWrapper(BuildTree(), currentDir);
        }

        /// <summary>
        /// Dictionary.Add throws if the same activity object is saved twice.
        /// </summary>
        public void SaveIdRef(object activity, string idRef) => IdRefDictionary.Add(activity, idRef);

        protected object Reference(Func<object> factory)
        {
            // Entries are keyed by the factory's method name; on a miss the factory result is
            // returned without being stored.
            string name = factory.Method.Name;
            if(!_references.TryGetValue(name, out object reference))
            {
                return factory();
            }

            return reference;
        }

        protected void SaveReference(string name, object reference)
        {
            // A duplicate name throws ArgumentException.
            _references.Add(name, reference);
        }

        private class CurrentDirWrapper : NativeActivity
        {
            readonly Activity _activity;
            readonly string _currentDirectory;
            /// <summary>
            /// Holds the directory in effect before Execute for each running instance, so Revert
            /// can restore it.
            /// </summary>
            readonly Variable<string> _oldCurrentDirectory = new Variable<string>("oldCurrentDirectory");

            public CurrentDirWrapper(Activity activity, string currentDirectory)
            {
                if (string.IsNullOrEmpty(currentDirectory))
                    throw new ArgumentNullException("currentDirectory");
                _activity = activity;
                _currentDirectory = currentDirectory;
            }

            protected override void CacheMetadata(NativeActivityMetadata metadata)
            {
                // An implementation variable is visible to this activity's callbacks but not to
                // the wrapped child.
                metadata.AddImplementationVariable(_oldCurrentDirectory);

                metadata.AddChild(_activity);
            }

            protected override void Execute(NativeActivityContext context)
            {
                WriteLine($"Setting current dir to {_currentDirectory}");

                string cwd = Environment.CurrentDirectory;
                _oldCurrentDirectory.Set(context, cwd);

                // The current directory is process-wide, so other code in the process sees this
                // change until Revert runs.
                Environment.CurrentDirectory = _currentDirectory;

                context.ScheduleActivity(_activity, OnCompleted, OnFaulted);
            }

            void OnFaulted(NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom)
            {
                WriteLine("Reverting to old current dir");
                // The fault is not marked handled, so the exception keeps propagating after the
                // directory is restored.
                Revert(faultContext);
            }

            void OnCompleted(NativeActivityContext context, ActivityInstance completedInstance)
            {
                WriteLine("Reverting to old current dir");
                Revert(context);
            }

            void Revert(NativeActivityContext context)
            {
                Environment.CurrentDirectory = _oldCurrentDirectory.Get(context);
            }

            /// <summary>
            /// Calls are dropped unless the calling code is built with DEBUG defined.
            /// </summary>
            [Conditional("DEBUG")]
            private static void WriteLine(string message)
            {
                Console.WriteLine(message);
            }
        }
    }

    public static class RuntimeUtils
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> itemsToAdd)
        {
            // Items are added in enumeration order, and duplicates are accepted only if the
            // collection accepts them.
            foreach(T item in itemsToAdd)
                collection.Add(item);
        }
    }
}
