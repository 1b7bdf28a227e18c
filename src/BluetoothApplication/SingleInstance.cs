using System;
using System.IO;

namespace SingleInstance
{
    /// <summary>
    /// Lets one copy of the program run at a time on the machine.
    /// </summary>
    static class SingleApplication
    {
        /// <summary>
        /// Kept open for the life of the process; its lock ends with the process.
        /// </summary>
        static FileStream _lockFile;

        /// <summary>
        /// True for the first copy, which then holds a lock on a file in the temp folder; false
        /// while another copy holds it. A file lock is used because, unlike a named Mutex, it is
        /// seen by other processes under Mono as well as on Windows.
        /// </summary>
        public static bool Run()
        {
            FileStream lockFile = new FileStream(Path.Combine(Path.GetTempPath(), "BluetoothApplication.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                lockFile.Lock(0, 1);
            }
            catch (IOException)
            {
                lockFile.Dispose();
                return false;
            }
            _lockFile = lockFile;
            return true;
        }
    }
}
