/*
 * Installs network printers on the local machine by running the Windows printer admin scripts
 * under cscript, and for the final queue uses either those scripts or the native AddPrinter call.
 * installPrinter and addPrinterNative first return early if a queue with that name is already
 * listed. Then installDriverAndPort installs the driver, which is skipped if already listed, and
 * then a port named after the address, and only after that is the queue created. Every script call
 * runs in script_dir, which the constructor chooses once from the OS major version, and success is
 * judged from the script's output text. The driver and native install steps write progress to the
 * shared Log.
 */
using System;
using System.IO;
using System.Management;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NinjaPrinterInstaller
{
    public class Printer
    {
        /// <summary>
        /// Model names as passed to installDriver; each must match a case label there, and the same
        /// text is handed to prndrvr.vbs as the model and searched for in its driver listing.
        /// </summary>
        public const string HP_9050 = "HP LaserJet 9050 PS";
        public const string HP_4350 = "HP LaserJet 4350 PS";
        public const string HP_4240 = "HP LaserJet 4240 PS";
        public const string HP_4250 = "HP LaserJet 4250 PS";

        // Via Native Win32 API
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct PRINTER_INFO_2
        {
            /// <summary>
            /// Field order and types follow the native level-2 printer record that AddPrinter
            /// reads, since Sequential layout marshals fields in declaration order; CharSet.Auto
            /// here and on the import keeps the strings at the same character width. Fields left
            /// unset go over as null or zero.
            /// </summary>
            public String pServerName;
            public String pPrinterName;
            public String pShareName;
            public String pPortName;
            public String pDriverName;
            public String pComment;
            public String pLocation;
            public IntPtr pDevMode;
            public String pSepFile;
            public String pPrintProcessor;
            public String pDatatype;
            public String pParameters;
            public IntPtr pSecurityDescriptor;
            public uint Attributes;
            public uint Priority;
            public uint DefaultPriority;
            public uint StartTime;
            public uint UntilTime;
            public uint Status;
            public uint cJobs;
            public uint AveragePPM;
        }

        /// <summary>
        /// SetLastError lets addPrinterNative read the failure code with Marshal.GetLastWin32Error
        /// after a zero handle comes back.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "AddPrinter", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        static extern IntPtr AddPrinter(string pName, uint Level, [In] ref PRINTER_INFO_2 pPrinter);

        [DllImport("winspool.drv", EntryPoint = "ClosePrinter")]
        static extern int ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// Working directory for every cscript call, so the bare script names resolve there; null
        /// when the OS major version is neither 6 nor 5.
        /// </summary>
        private string script_dir;

        public Printer()
        {
            script_dir = setScriptDirectory();
        }

        /// <summary>
        /// OS major version 6 gives the localized admin scripts folder, 5 gives System32, and
        /// anything else gives null.
        /// </summary>
        private static string setScriptDirectory()
        {
            Version os_version = Environment.OSVersion.Version;
            if (os_version.Major == 6) // running on vista
                return "C:\\Windows\\System32\\Printing_Admin_Scripts\\en-us\\";
            else if (os_version.Major == 5)
                return "C:\\Windows\\System32";
            else
                return null;
        }

        // strips quotes so a value can't break out of its quoted script argument
        private static string cleanArg(string value)
        {
            // A null value passes through unchanged; a name such as a"b becomes ab.
            return value == null ? null : value.Replace("\"", "");
        }

        /// <summary>
        /// Returns 0 when the driver is already listed, -1 for a name not in the switch, and
        /// otherwise the runScript result of prndrvr.vbs. Driver files are looked up under drv
        /// relative to the current directory, so the process must start in the folder that holds
        /// drv.
        /// </summary>
        public int installDriver(string drv)
        {
            // Driver is already installed
            if (isInstalledDriver(drv))
                return 0;

            // Determine correct driver
            string drvPath, infPath;
            // Bitness comes from the running process, so a 32-bit process picks the 32bit driver
            // files even on a 64-bit OS.
            bool bit64 = is64bits();
            string drvFolder = "";
            string drvFile = "";
            switch (drv)
            {
                case HP_9050:
                    drvFolder = "hp9050";
                    if (bit64)
                        drvFile = "hpc9050v.inf";
                    else
                        drvFile = "hpc9050d.inf";
                    break;
                // Three models share the hp4350 folder and the same 4x50 inf file; only the model
                // name given to the script differs.
                case HP_4240:
                    drvFolder = "hp4350";
                    // 64 bit architecture
                    if (bit64)
                        drvFile = "hpc4x50v.inf";
                    else
                        drvFile = "hpc4x50d.inf";
                    break;
                case HP_4250:
                    drvFolder = "hp4350";
                    if (bit64)
                        drvFile = "hpc4x50v.inf";
                    else
                        drvFile = "hpc4x50d.inf";
                    break;
                case HP_4350:
                    drvFolder = "hp4350";
                    if (bit64)
                        drvFile = "hpc4x50v.inf";
                    else
                        drvFile = "hpc4x50d.inf";
                    break;
                // Any other name is refused before any path is built or any script is run.
                default:
                    Console.WriteLine("Driver is Not Currently Supported");
                    return -1;
            }

            if (bit64)
            {
                // Example: on 64-bit with the 4350 model, drvPath is the full path of
                // drv\hp4350\64bit and infPath ends in 64bit\hpc4x50v.inf. Both are made absolute
                // because cscript runs in script_dir, not in the current directory.
                drvPath = System.IO.Path.GetFullPath("drv\\" + drvFolder + "\\64bit");
                infPath = System.IO.Path.GetFullPath("drv\\" + drvFolder + "\\64bit\\" + drvFile);
            }
            else
            {
                drvPath = System.IO.Path.GetFullPath("drv\\" + drvFolder + "\\32bit");
                infPath = System.IO.Path.GetFullPath("drv\\" + drvFolder + "\\32bit\\" + drvFile);
            }

            string script = "prndrvr.vbs";
            // Each value is wrapped in quotes so that names and paths containing spaces stay
            // single script arguments.
            string args = " -a -m \"" + drv + "\" -h \"" + drvPath + "\" -i \"" + infPath + "\"";
            string buffer = script + " " + args + "\n";

            // The command line is logged before the script runs, so the log keeps it even if the
            // run fails.
            Log log = Log.getLog();
            log.add(buffer);

            // run command
            int exitcode = runScript(script, args);

            // Log result
            if (exitcode == 0)
                log.add("Driver Install command completed successfully\n");
            else
                log.add("An error occured during the driver install processs\n");

            return exitcode;
        }

        /// <summary>
        /// Creates the port through prnport.vbs from quote-stripped name and address, and returns
        /// the runScript result.
        /// </summary>
        public int installPort(string name, string addr)
        {
            string script = "prnport.vbs";
            string args = "-a -r \"" + cleanArg(name) + "\" -h \"" + cleanArg(addr) +
                "\" -o lpr -q public -md -2e";

            return runScript(script, args);
        }

        /// <summary>
        /// Builds a new Win32_Printer instance with driver, port and device ID and saves it with
        /// Put; nothing is returned, so a caller sees failure only as an exception from Put.
        /// </summary>
        public void addPrinterWMI(string printer, string driver, string port)
        {
            ManagementClass printerClass = new ManagementClass("Win32_Printer");
            ManagementObject newPrinter = printerClass.CreateInstance();
            newPrinter["DriverName"] = driver;
            newPrinter["PortName"] = port;
            newPrinter["DeviceID"] = printer;
            // Create the print queue
            Console.WriteLine("Saving Printer ....");
            newPrinter.Put();
            Console.WriteLine("DONE");
        }

        /// <summary>
        /// Script-based install: returns 0 with no changes if the queue is listed, -1 if driver or
        /// port setup fails, and otherwise the prnmngr.vbs result. The port given with -r is the
        /// address, which matches the port name installDriverAndPort creates.
        /// </summary>
        public int installPrinter(string printerName, string address, string drvName)
        {
            if (isInstalledPrinter(printerName))
                return 0;
            else
            {
                // make sure driver is installed
                int exitcode = installDriverAndPort(address, drvName);
                if (exitcode != 0)
                {
                    Console.WriteLine("An error occured during Driver and/or Port installation. Printer installation will be halted");
                    return -1;
                }
                
                string script = "prnmngr.vbs";
                string args = "-a -p \"" + cleanArg(printerName) + "\" -m \"" + drvName + "\" -r \"" + cleanArg(address) + "\" ";
                return runScript(script, args);
            }
        }

        /// <summary>
        /// Installs the driver and then the port, and returns -1 at the first failure. The port
        /// uses the address as both its name and host, which is why callers later refer to the port
        /// by the address.
        /// </summary>
        private int installDriverAndPort(string address, string drvName)
        {

            int exitCode = installDriver(drvName);
            if (exitCode != 0)
            {
                Console.WriteLine("Driver installation failed for some reason");
                return -1;
            }

            exitCode = installPort(address, address);
            if (exitCode != 0)
            {
                Console.WriteLine("Port installation failed for some reason");
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Runs a script under cscript in script_dir and blocks until it exits. The result comes
        /// from the output text alone: any "error" in any letter case gives -1, otherwise 0, and
        /// the process exit code is not consulted.
        /// </summary>
        private int runScript(string script, string args)
        {
            Process proc = new Process();
            ProcessStartInfo info = new ProcessStartInfo("cscript");
            info.Arguments = script + " " + args;

            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = script_dir;

            proc.StartInfo = info;

            Console.WriteLine("Arguments=" + info.Arguments);

            proc.Start();
            // Reading the redirected output to the end before WaitForExit keeps the child from
            // stalling on a full output pipe while this side waits.
            string output = proc.StandardOutput.ReadToEnd();
            proc.WaitForExit();
            proc.Close();

            Console.WriteLine("Output : \r\n" + output);

            // command succeeds with exitcode 0 and has No "error" in
            // outputed words
            if (output.ToLower().Contains("error"))
                return -1;
            else
                return 0;
        }

        public bool is64bits()
        {
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one; any other size is
            // treated as not 64-bit.
            int size = System.IntPtr.Size;
            if (size == 8)
                return true; // 64 bit machine
            else if (size == 4)
                return false; // 32 bit machine
            else
                return false;
        }
        /// <summary>
        /// Lists installed drivers with prndrvr.vbs -l and returns true when the name appears
        /// anywhere in the listing, compared in lower case; the script's exit code is only printed.
        /// </summary>
        public bool isInstalledDriver(string drv)
        {
            Process proc = new Process();
            ProcessStartInfo info = new ProcessStartInfo("cscript");
            
            info.Arguments = "prndrvr.vbs -l";
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = script_dir;

            proc.StartInfo = info;

            proc.Start();
            string output = proc.StandardOutput.ReadToEnd();
            proc.WaitForExit();

            Console.Write(proc.ExitCode);
            proc.Close();

            output = output.ToLower();
            drv = drv.ToLower();
            if (output.Contains(drv))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Uses the same listing pattern with prnmngr.vbs -l, but an exact line is required, so a
        /// queue whose name only contains the searched name does not count as installed.
        /// </summary>
        public bool isInstalledPrinter(string printer)
        {
            Process proc = new Process();
            ProcessStartInfo info = new ProcessStartInfo("cscript");

            info.Arguments = "prnmngr.vbs -l";
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = script_dir;

            proc.StartInfo = info;

            proc.Start();
            string output = proc.StandardOutput.ReadToEnd();
            proc.WaitForExit();

            Console.Write(proc.ExitCode);
            proc.Close();

            output = output.ToLower();
            printer = printer.ToLower();

            // The match needs a whole "printer name " line as in the prnmngr listing, compared in
            // lower case.
            if (Array.IndexOf(output.Split('\r', '\n'), "printer name " + printer) >= 0)
                return true;
            else
                return false;
        }

        // via native Windows API calls
        // PInvoke
        public int addPrinterNative(string printerName, string address, string driverName)
        {
            // Native path: it takes the same skip and driver-and-port steps as installPrinter, but
            // creates the queue with AddPrinter and writes every outcome to the log as well.
            Log log = Log.getLog();
            if (isInstalledPrinter(printerName))
            {
                log.add("Printer is already installed !\n");
                return 0;
            }

            int exitCode = installDriverAndPort(address, driverName);
            if (exitCode != 0)
            {
                Console.WriteLine("An error occured during Driver and/or Port installation. Printer installation will be halted");
                log.add("An error occured during the driver and / or port installation segment.\n");
                return -1;
            }

            // The port name is the address, matching the port installDriverAndPort created;
            // WinPrint is set as the print processor and the other fields stay empty.
            PRINTER_INFO_2 pInfo = new PRINTER_INFO_2();
            pInfo.pPrinterName = printerName;
            pInfo.pPortName = address;
            pInfo.pDriverName = driverName;
            pInfo.pPrintProcessor = "WinPrint";

            Console.WriteLine("adddinnng printer via native API ...");
            IntPtr pHandle = AddPrinter("", 2, ref pInfo); // 2 for printer_info_2 structure
            //If the handle is 0, an error occurred
            if (pHandle == IntPtr.Zero)
            {
                exitCode = -1; // error occured
                // The code is read right after the failed call, before any other call can
                // overwrite the stored error.
                int err = Marshal.GetLastWin32Error();
                string errMsg = "";
                // Known codes map to a readable message and any other is reported with its number;
                // each message goes to the console and then to the log.
                switch (err)
                {
                    case 1796: //ERROR_INVALID_PORTNAME
                        errMsg = "The specified port is unknown";
                        Console.WriteLine(errMsg);
                        break;
                    case 1797: //ERROR_UNKNOWN_PRINTER_DRIVER
                        errMsg = "Printer driver is unknown or not loaded";
                        Console.WriteLine(errMsg);
                        break;
                    case 1798: //ERROR_UNKNOWN_PRINTPROCESSOR
                        errMsg = "The print processor is unknown";
                        Console.WriteLine(errMsg);
                        break;
                    case 1801: //ERROR_INVALID_PRINTER_NAME
                        errMsg = "Printer name is invalid";
                        Console.WriteLine(errMsg);
                        break;
                    case 1802: //ERROR_PRINTER_ALREADY_EXISTS
                        errMsg = "Printer name already exists";
                        Console.WriteLine(errMsg);
                        break;
                    default:
                        errMsg = "An error occured. Errorcode: " + err;
                        Console.WriteLine(errMsg);
                        break;
                }
                log.add("An error occured during actual printer installation : " + errMsg + "\n");
            }
            else
            {
                Console.WriteLine("Printer was successfully created");
                exitCode = 0; // no errors
                log.add("Printer Installation was a Success !\n");
            }

            ClosePrinter(pHandle);
            return exitCode;
        }
    }
}
