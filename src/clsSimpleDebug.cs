using System;
using System.IO;
using System.Diagnostics; // for Conditional-attribute and StackFrame-class
using System.Reflection; // for MethodBase-class

namespace CWIoLinkCommunication
{
    /// <summary>
    /// A simple class for logging data into a file during debug phase.
    /// </summary>
    public class clsSimpleDebug
    {
        private static object m_LockObject;
        private static bool m_LogAvailable;
        private static string m_LogFile;

        static clsSimpleDebug()
        {
            m_LockObject = new System.Object();
            m_LogAvailable = false;
            m_LogFile = "";

            lock (m_LockObject)
            {
                // The name comes from the AppDomain friendly name, e.g. "App.exe" gives
                // C:\TEMP\App.LOG; any failure leaves logging off.
                try
                {
                    // Retrieve application assembly
                    string friendlyname = AppDomain.CurrentDomain.FriendlyName;

                    // Retrieve logging filename
                    m_LogFile = Path.Combine("C:\\TEMP", Path.GetFileNameWithoutExtension(friendlyname) + ".LOG");

                    // Delete old log file if exists
                    File.Delete(m_LogFile);

                    // As no exception, log file opened availability is OK
                    m_LogAvailable = true;
                }
                catch
                {
                    // Nothing re-enables logging afterwards, so it stays off for the whole
                    // process.
                    m_LogAvailable = false;
                }
            }
        }

        /// <summary>
        /// Log the given data, if the "DEBUG"-flag is defined.
        /// </summary>
        /// <param name="data"></param>
        [Conditional("DEBUG")]
        public static void Log(string data)
        {
            // Only log, if logfile is opened
            if (m_LogAvailable)
            {
                // Serialises writers so entries from different threads are not interleaved in the
                // file.
                lock (m_LockObject)
                {
                    // Format output data
                    string from = "";
                    try
                    {
                        // Frame 1 is the caller of Log; if this fails, only the caller prefix is
                        // lost.
                        StackFrame sframe = new StackFrame(1);
                        MethodBase mbase = sframe.GetMethod();
                        from = mbase.ReflectedType.Name + "->" + mbase.Name + ": ";
                    }
                    catch { }

                    // Write a log to log-upFile
                    // Log file access may have sharing violation problems
                    try
                    {
                        // The file is reopened per entry; the first write failure turns logging
                        // off for the rest of the run.
                        using (StreamWriter sw = File.AppendText(m_LogFile))
                        {
                            // Write to log-file
                            sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "-: " + from + data + System.Environment.NewLine);
                        }
                    }
                    catch
                    {
                        // Exit logging, if an exception occured
                        m_LogAvailable = false;
                    }
                }
            }
        }
    }
}
