using System;
using IO = System.IO;


namespace NinjaPrinterInstaller
{
    // A class to help log program output to file
    public class Log
    {
        /// <summary>
        /// Logging is a single shared writer; NO_ACCESS and created are static and shared by all
        /// instances.
        /// </summary>
        private const string FORMAT = ".txt"; // log file format
        private const int MAX_TRIES = 5; // maximums log file creation tries before giving up

        private static IO.StreamWriter log; // log file writer
        private string LOG_PATH = "C:\\NinjaPrinterInstaller";
        private static bool NO_ACCESS = false; // app has no rights to create log

        const string NEW_ENTRY = "***********************************************\n"; //for easy visualization

        public const string LOGFILE = "install-log.txt";

        //have created the log or not, NOT CREATE will be default
        private static bool created = false;

        private static Log myLog;
        /// <summary>
        /// Default log lives at C:\NinjaPrinterInstaller\install-log.txt, appended to across runs.
        /// </summary>
        private Log() : this(LOGFILE, true) { }

        // Constructor
        private Log(String name, bool makeLog)
        {
            // makeLog false gives a stub and sets the static NO_ACCESS, which disables every later
            // log call in the process.
            if (!makeLog)
            {
                NO_ACCESS = true;
                return;
            }

            bool tryCreate = true; // whether I should try to create the log or not
            string logPath = LOG_PATH + "\\" + name;
            int i = 0; // tries count
            //tries to create the log. 
            while (tryCreate && i < MAX_TRIES)
            {
                // open the stream for later writing
                try
                {
                    log = new IO.StreamWriter(logPath, true);
                    tryCreate = false;
                    NO_ACCESS = false;
                }
                catch (IO.DirectoryNotFoundException)
                {
                    string logdir = IO.Path.GetDirectoryName(logPath);
                    // create the directory where the log will be created
                    try
                    {
                        IO.Directory.CreateDirectory(logdir);
                    }
                    catch (Exception)
                    {
                        // in case we can't create the log because the program has no access, let's give up
                        break;
                    }
                    finally
                    {
                        i += 1;
                    }
                }
            }

            if (tryCreate)
            {
                // gave up creating the log, it stays inert
                Console.WriteLine("Unable to Create the log " + logPath + ". Exiting...");
                created = false;
                NO_ACCESS = true;
                return;
            }

            created = true;

        }

        public void startNewEntry()
        {
            if (NO_ACCESS)
                return;

            add(NEW_ENTRY);
            add(DateTime.Now.ToString());
        }

        public void endEntry()
        {
            if (NO_ACCESS)
                return;
            add(NEW_ENTRY + "\n");
        }


        public void closeLog()
        {
            if (NO_ACCESS)
                return;
            if (created)
            {
                created = false;
                log.Flush();
                log.Close();
            }
        }

        //the only method to obtain the log
        public static Log getLog()
        {
            // Once access is lost every call returns a new inert instance, never the shared one.
            if (NO_ACCESS)
                return new Log("", false); // so log can't be created

            if (!created)
            {
                try
                {
                    // An open refused for rights, or a locked file, leaves the log inert.
                    myLog = new Log();
                    created = true;
                }
                catch (Exception e) when (e is System.Security.SecurityException || e is UnauthorizedAccessException || e is IO.IOException)
                {
                    NO_ACCESS = true;
                    return new Log("", false);
                }
            }
            return myLog;
        }

        // adds a string to the log (line by line)
        public void add(String s)
        {
            if (NO_ACCESS)
                return;

            log.WriteLine(s);
        }
    }
}
