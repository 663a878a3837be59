/*
 * Exchanges form data with another process through named memory-mapped files keyed by an
 * out-of-process id, with one data map and one flag map for each direction. A read polls the input
 * flag, then takes the named input mutex, reads the serialized string and clears the flag. A write
 * takes the output mutex, writes the serialized data, then raises the output flag. GetMutex hands
 * back a mutex the caller already owns, so every caller must release and dispose it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;
using UiPath.Form.Host.Local.Interface;
using UiPath.Form.Host.Local.Utilities;
using Constants = UiPath.OutOfProcessUi.Common.ServiceConfig;

namespace UiPath.Form.Host.Local.ExternalHandlers
{
    public class FormDataHandler : IFormDataHandler
    {
        private readonly CommonConverters commonConverters = new CommonConverters();
        /// <summary>
        /// Returns null when the input flag is unset, string.Empty when a mapped file does not
        /// exist, and the deserialized string otherwise.
        /// </summary>
        public string GetUpdatedFormDataToRenderer(string outOfProcessId)
        {
            try
            {
                var mmfName = string.Format(Constants.PipeFormInput, outOfProcessId);
                var mmfNameCheck = string.Format(Constants.PipeFormInputCheck, outOfProcessId);

                //Check if new value available in mmf.
                var mmfCheckBytes = ReadMMFAllBytes(mmfNameCheck);
                // Only the first byte of the flag map is checked, and an empty map counts as no
                // update.
                if (mmfCheckBytes.Length == 0 || mmfCheckBytes[0] == 0)
                {//No new value


                    return null;

                }

                var inputMutex = GetMutex(string.Format(Constants.PipeFormInput, outOfProcessId) + Constants.MutexPostfix);
                try
                {
                    // The flag is cleared only after a successful read and while the mutex is
                    // held, so a failed read leaves the update pending.
                    var receiverResult = ReadString(mmfName);

                    //Reset the check variable
                    ResetMMStream(mmfNameCheck);

                    return receiverResult;
                }
                finally
                {
                    inputMutex.ReleaseMutex();
                    inputMutex.Dispose();
                }
            }
            catch (FileNotFoundException)
            {

                // OpenExisting throws FileNotFoundException when no map with that name exists yet.
                return string.Empty;
            }
            catch (Exception e)
            {
                Trace.TraceError($"GetUpdatedFormDataToRenderer FileNotFoundException: {e.Message}");
                throw;
            }

        }

        public void SetFormSubmissionData(string formData, string outOfProcessId)
        {
            try
            {
                // Null or empty data writes nothing and leaves the output flag unchanged.
                if (string.IsNullOrEmpty(formData)) return;
                var outputMutex = GetMutex(string.Format(Constants.PipeFormOutput, outOfProcessId) + Constants.MutexPostfix);
                try
                {
                    using (var mmf = MemoryMappedFile.OpenExisting(string.Format(Constants.PipeFormOutput, outOfProcessId), Constants.GetMappedFileRights()))
                    {

                        var dataBytes = commonConverters.ObjectToByteArray(formData);

                        using (var accessor = mmf.CreateViewStream())
                        {
                            var writer = new BinaryWriter(accessor);
                            byte[] emptyBytes = new byte[dataBytes.Length];
                            // Appends as many zero bytes as the payload holds, so a 40-byte
                            // payload is written as 80 bytes and bytes from a longer earlier
                            // payload are zeroed up to that length.
                            var finalBytes = dataBytes.Concat(emptyBytes).ToArray();
                            writer.Write(finalBytes);
                        }
                    }
                }
                finally
                {
                    outputMutex.ReleaseMutex();
                    outputMutex.Dispose();
                }
                //Write new data available..

                using (var mmf = MemoryMappedFile.OpenExisting(string.Format(Constants.PipeFormOutputCheck, outOfProcessId), Constants.GetMappedFileRights()))
                {
                    using (var accessor = mmf.CreateViewStream())
                    {
                        var writer = new BinaryWriter(accessor);
                        // Writes an Int32 1 whose first byte is nonzero, and only after the data
                        // has been written and the output mutex released.
                        writer.Write(1);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceError($"SetFormSubmissionData Exception: {e.Message}");
                throw;
            }
        }

        private byte[] ReadMMFAllBytes(string fileName)
        {

            using (var mmfOut = MemoryMappedFile.OpenExisting(fileName))
            {
                using (var accessor = mmfOut.CreateViewStream())
                {
                    using (var reader = new BinaryReader(accessor))
                    {
                        // Reads the whole view, which can be larger than the data written, so the
                        // result includes trailing bytes.
                        return reader.ReadBytes((int)accessor.Length);
                    }
                }
            }
        }

        private void ResetMMStream(string fileName)
        {
            using (var mmf = MemoryMappedFile.OpenExisting(fileName))
            {
                using (var accessor = mmf.CreateViewStream())
                {
                    var writer = new BinaryWriter(accessor);
                    // Writes an Int32 0, which zeroes the first four bytes, including the byte
                    // GetUpdatedFormDataToRenderer checks.
                    writer.Write(0);

                    accessor.Flush();
                }
            }
        }

        private string ReadString(string fileName)
        {
            var data = ReadMMFAllBytes(fileName);
            var stringData = string.Empty;
            // An empty map yields string.Empty, and a null deserialization result yields null.
            if (data.Length != 0)
                stringData = commonConverters.ByteArrayToObject(data)?.ToString();

            return stringData;
        }
        /// <summary>
        /// Opens the named mutex or creates it with initial ownership; if creation finds one
        /// already exists, ownership is not granted, so WaitOne blocks until the mutex is free.
        /// </summary>
        private Mutex GetMutex(string mutexName)
        {
            Mutex m;
            if (Mutex.TryOpenExisting(mutexName, out m))
            { m.WaitOne(); }
            else
            {
                bool createdNew;
                m = new Mutex(true, mutexName, out createdNew);
                if (!createdNew)
                {
                    m.WaitOne();
                }
            }
            return m;
        }

    }
}
