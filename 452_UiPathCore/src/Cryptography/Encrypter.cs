/*
 * Lazily creates one shared CustomEncryptionProvider and hands it out as IEncryptionProvider.
 * Every caller in the process uses that single instance, and through it the same configured key.
 */
using UiPath.Core.Interfaces.Cryptography;

namespace UiPath.Core.Cryptography
{
    public static class Encrypter
    {
        private static IEncryptionProvider s_instance;
        private static readonly object s_syncRoot = new object();

        public static IEncryptionProvider Instance
        {
            get
            {
                if (s_instance == null)
                {
                    lock (s_syncRoot)
                    {
                        // The second check inside the lock stops two threads that both saw null
                        // from each creating their own provider.
                        if (s_instance == null)
                        {
                            s_instance = new CustomEncryptionProvider();
                        }
                    }
                }
                return s_instance;
            }
        }
    }
}
