/*
 * Instance manager without reference counting. It attaches to the running Word or, on any failure
 * to attach, starts a new one, and wraps either in a plain WordComWrapper.
 */
using System;

namespace UiPath.Word.Windows.Utilities
{
    internal class WordDefaultComInstanceManager: IWordInstanceManager
    {
        public WordComWrapper Attach()
        {
            var app = WordAppHelpers.AttachToOpenWord();
            return new WordComWrapper(app);
        }

        public void ForceClose()
        {
            // This manager offers no way to force Word closed.
            throw new NotSupportedException();
        }

        public WordComWrapper StartOrAttach(bool startVisible = true)
        {
            try
            {
                return Attach();
            }
            catch
            {
                var app = WordAppHelpers.StartNewApplication(startVisible);
                return new WordComWrapper(app);
            }
        }
    }
}
