/*
 * Appends timestamped lines to a log file and rotates the file once it grows past a size limit.
 * The static Logger instance forwards every call to a single LogBase. Initialize must supply the
 * path first, because until then log writes nothing.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace MA
{
    public class LogBase
    {
        private StringBuilder logString = new StringBuilder();
        private const string LineSeparator = "\r\n";
        /// <summary>
        /// 10 MB. Once the file on disk is larger than this, the next log call rotates it before
        /// appending.
        /// </summary>
        private const int MaxLogFileLength = 10 * 1024 * 1024;
        private string logPath;

        public void Initialize(string initstring, string logPath)
        {
            initstring = LineSeparator + initstring + LineSeparator;
            logString.Insert(0, initstring);
            this.logPath = logPath;
        }



        public void log(string str)
        {
            try
            {
                // Locking the instance stops two threads from rotating or appending to the file at
                // the same time.
                lock (this)
                {
                    String logstring = DateTime.Now.ToLongTimeString() + ": " + str;
                    String path = logPath;
                    // A null or empty path, such as before Initialize runs, silently drops the
                    // message.
                    if (path == null || path.Length == 0)
                        return;

                    // The file rotates in order: the old .old2 is deleted, .old becomes .old2, and
                    // the current file becomes .old. Each step swallows IOException, so a missing
                    // backup doesn't stop the append.
                    if (File.Exists(path) 
                        && new System.IO.FileInfo(path).Length > MaxLogFileLength)
                    {
                        try
                        {
                            File.Delete(path+".old2");    
                        }
                        catch (IOException ) {}
                        try
                        {
                            File.Move(path+".old", path+".old2");    
                        }
                        catch (IOException ) {}
                        try
                        {
                            File.Move(path, path+".old");    
                        }
                        catch (IOException ) {}
                    }
                    
                    StreamWriter logStreamWriter = File.AppendText(path);
                    try
                    {
                        // Each line is written as short date, space, long time, ": ", then the
                        // message.
                        logStreamWriter.WriteLine(DateTime.Today.Date.ToShortDateString() + " " + logstring);
                    }
                    finally
                    {
                        logStreamWriter.Close();
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        /*
         * Clear the log.
         */
        public void Clear()
        {
            lock (this)
            {
                logString = new StringBuilder();
                Application.DoEvents();
            }
        }
    }
    public class Logger
    {
        public static Logger Instance
        {
            get
            {
                return instance;
            }
        }

        public void log(string str)
        {
            logBase.log(str);
        }

        public void Initialize(string initstring, string logPath)
        {
            logBase.Initialize(initstring, logPath);
        }
        private LogBase logBase = new LogBase();

        public Logger()
        {
        }

        /// <summary>
        /// Created eagerly when the type initializes, so Instance never returns null.
        /// </summary>
        private static Logger instance = new Logger();
    }
}
