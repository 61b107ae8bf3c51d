/*
 * Exercises the installer against a spooler whose state lives as tab-separated files under the
 * SPOOLER_STATE folder: each test reads the "queues", "ports" and "drivers" files to see what was
 * added. The instance constructor resets that folder, the log folder and the shared Log before
 * every test, and the static constructor writes the printer list the window loads. Window tests
 * drive Form1 through its controls, looked up by name; the other tests call Printer directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace NinjaPrinterInstaller.Tests
{
    // Runs in the run folder that stubs/host makes, on the stand-in spooler of $SPOOLER_STATE
    public class InstallerTests
    {
        private static readonly string state = Environment.GetEnvironmentVariable("SPOOLER_STATE");
        /// <summary>
        /// The log folder the tests read from and delete between tests.
        /// </summary>
        private static readonly string logPath = Path.Combine(Environment.CurrentDirectory, "C:", "NinjaPrinterInstaller");
        private static readonly string[] printers =
        {
            "Lobby,127.0.0.11,HP LaserJet 4350 PS,B1",
            "Office,127.0.0.12,HP LaserJet 9050 PS,B1",
            "Broken,127.0.0.13,B1",
            "Lab,127.0.0.21,HP LaserJet 4240 PS,B2",
        };

        // each test starts with an empty spooler, no log folder and the shared Log not yet made
        public InstallerTests()
        {
            // The shared log is closed first so its file can be deleted below; the private static
            // flags are then set to false by reflection.
            Log.getLog().closeLog();
            foreach (string flag in new string[] { "NO_ACCESS", "created" })
                typeof(Log).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            if (Directory.Exists(state))
                Directory.Delete(state, true);
            if (Directory.Exists(logPath))
                Directory.Delete(logPath, true);
            // Removes the plain file the unlocked theory case leaves where the log folder would
            // go.
            File.Delete(logPath);
        }

        // the printers of all the tests
        static InstallerTests()
        {
            // Written relative to the working folder once, before any test opens a window.
            File.WriteAllLines("drv/printers.txt", printers);
        }

        private static string[] stateLines(string name)
        {
            string path = Path.Combine(state, name);
            // A state file the spooler has not written yet reads as no lines, so Assert.Empty
            // holds on a fresh spooler.
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        private static T control<T>(Form form, string name) where T : Control
        {
            // Looks up a direct child of the form by its Name, as set in InitializeComponent.
            return (T)form.Controls[name];
        }

        // opens the main window, chooses the building and ticks the printers at the indices given
        private static Form1 openForm(string building, params int[] ticked)
        {
            Form1 form = new Form1();
            // Showing the form raises Load, which fills the building box; setting SelectedItem
            // then raises SelectedIndexChanged, which fills the printer list.
            form.Show();
            control<ComboBox>(form, "buildingBox").SelectedItem = building;
            foreach (int i in ticked)
                control<CheckedListBox>(form, "printerList").SetItemChecked(i, true);
            return form;
        }

        [Fact]
        public void windowListsBuildingsAndTheirPrintersAndInstallsNothingUnticked()
        {
            using (Form1 form = openForm("B2"))
            {
                Assert.Equal(new object[] { "B1", "B2" }, control<ComboBox>(form, "buildingBox").Items.Cast<object>());
                Assert.Equal(new object[] { "Lab" }, control<CheckedListBox>(form, "printerList").Items.Cast<object>());
                control<ComboBox>(form, "buildingBox").SelectedItem = "B1";
                Assert.Equal(new object[] { "Lobby", "Office" }, control<CheckedListBox>(form, "printerList").Items.Cast<object>());

                control<Button>(form, "installButton").PerformClick();
                Assert.Equal("Tick a printer to install.", control<TextBox>(form, "statusText").Text);
                // The click without a ticked printer returns before any install, so the queues
                // file stays empty.
                Assert.Empty(stateLines("queues"));
            }
        }

        [Fact]
        public void installFromWindowAddsTickedPrintersAndLogsThem()
        {
            using (Form1 form = openForm("B1", 0, 1))
            {
                control<Button>(form, "installButton").PerformClick();
                Assert.Equal("Lobby: installed\r\nOffice: installed\r\n", control<TextBox>(form, "statusText").Text);
                form.Close();
            }
            // Each queue line is name, driver and address; each port line holds the address twice,
            // then lpr and public.
            Assert.Equal(new string[] { "Lobby\tHP LaserJet 4350 PS\t127.0.0.11", "Office\tHP LaserJet 9050 PS\t127.0.0.12" },
                stateLines("queues"));
            Assert.Equal(new string[] { "127.0.0.11\t127.0.0.11\tlpr\tpublic", "127.0.0.12\t127.0.0.12\tlpr\tpublic" },
                stateLines("ports"));
            string log = File.ReadAllText(Path.Combine(logPath, Log.LOGFILE));
            Assert.Contains("Installing printer Lobby", log);
            Assert.Contains("Installing printer Office", log);
            // Splitting on the success text gives one more piece than matches, so 3 pieces means 2
            // successes, one per printer.
            Assert.Equal(2, log.Split(new string[] { "Printer Installation was a Success !" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void installDriverPicksTheModelsInfForThisArchitecture()
        {
            // An 8-byte pointer means a 64-bit process.
            string arch = IntPtr.Size == 8 ? "64bit\\" : "32bit\\";
            string kind = IntPtr.Size == 8 ? "v.inf" : "d.inf";
            string[] models = { Printer.HP_9050, Printer.HP_4350, Printer.HP_4240, Printer.HP_4250 };
            foreach (string model in models)
                Assert.Equal(0, new Printer().installDriver(model));

            string[][] drivers = stateLines("drivers").Select(line => line.Split('\t')).ToArray();
            Assert.Equal(models, drivers.Select(driver => driver[0]));
            Assert.EndsWith("drv\\hp9050\\" + arch + "hpc9050" + kind, drivers[0][1]);
            // The last three models all resolve to the shared hpc4x50 inf.
            for (int i = 1; i < 4; i++)
                Assert.EndsWith("drv\\hp4350\\" + arch + "hpc4x50" + kind, drivers[i][1]);
        }

        [Fact]
        public void addPrinterNativeRefusesUnknownDriverAndSkipsInstalledPrinter()
        {
            Printer printer = new Printer();
            // An unknown driver returns -1 and leaves every state file empty.
            Assert.Equal(-1, printer.addPrinterNative("Annex", "127.0.0.31", "HP LaserJet 5000 PS"));
            Assert.Empty(stateLines("drivers"));
            Assert.Empty(stateLines("ports"));
            Assert.Empty(stateLines("queues"));

            Assert.Equal(0, printer.addPrinterNative("Lobby", "127.0.0.11", Printer.HP_4350));
            // Installing the same printer twice still returns 0, but only one queue line exists.
            Assert.Equal(0, printer.addPrinterNative("Lobby", "127.0.0.11", Printer.HP_4350));
            Assert.Single(stateLines("queues"));
            // Closing the log before reading it makes its text readable from the file.
            Log.getLog().closeLog();
            Assert.Contains("Printer is already installed !", File.ReadAllText(Path.Combine(logPath, Log.LOGFILE)));
        }

        [Fact]
        public void installPrinterAddsTheQueueThroughTheScripts()
        {
            Assert.Equal(0, new Printer().installPrinter("Lab 2", "127.0.0.22", Printer.HP_4250));
            // Two names with a shared prefix both get queues, listed in the order added.
            Assert.Equal(0, new Printer().installPrinter("Lab", "127.0.0.21", Printer.HP_4250));
            Assert.Equal(new string[] { "Lab 2\tHP LaserJet 4250 PS\t127.0.0.22", "Lab\tHP LaserJet 4250 PS\t127.0.0.21" },
                stateLines("queues"));
        }

        // the log folder can't be made, or the log file is held open elsewhere
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void installGoesOnWithoutLogWhenTheLogCannotBeOpened(bool locked)
        {
            // locked creates the folder and holds the log file open with FileShare.None; otherwise
            // a plain file blocks the folder from being made.
            if (locked)
                Directory.CreateDirectory(logPath);
            else
                File.WriteAllText(logPath, "");
            using (FileStream held = locked ? File.Open(Path.Combine(logPath, Log.LOGFILE), FileMode.Create, FileAccess.ReadWrite, FileShare.None) : null)
            using (Form1 form = openForm("B1", 0))
            {
                control<Button>(form, "installButton").PerformClick();
                // The install still succeeds and reports to the status box with no usable log.
                Assert.Equal("Lobby: installed\r\n", control<TextBox>(form, "statusText").Text);
                form.Close();
            }
            Assert.Single(stateLines("queues"));
        }
    }
}
