/*
 * Holds one process-wide form client, created on the first read of Instance through the host
 * creator and kept for every later read. Static flags alongside it let the form activities
 * coordinate startup.
 */
using UiPath.OutOfProcessUi.Common.Client;
using UiPath.OutOfProcessUi.Common.Interface;
using UiPath.Form.Host.Local;

namespace UiPath.Form.Activities
{
    public sealed class OutOfProcessSingleton
    {
        private static readonly object locks = new object();
        private static @IOutOfProcessFormClient instance = null;

        private OutOfProcessSingleton() { }
        public static IOutOfProcessFormClient Instance
        {
            get
            {
                if (instance == null)
                {
                    // The second null check inside the lock means concurrent first readers create
                    // the client only once.
                    lock (locks)
                    {
                        if (instance == null)
                        {
                            instance = new @OutOfProcessUiCreator().GetFormClient(@FormHostDependencies.Paths);
                        }
                    }
                }

                return instance;
            }
        }
        /// <summary>
        /// StartFormActivity sets this before launching its form thread and clears it, together
        /// with CreateFormId, when that thread ends.
        /// </summary>
        public static bool isOutOfProcessInUse = false;
        public static bool isInitiatedInNewThread = false;
        public static string CreateFormId = null;
    }

}
