using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NinjaPrinterInstaller
{
    // The main window: pick a building, tick its printers and install them
    public partial class Form1 : Form
    {
        // building code -> that building's printers, in file order
        private Dictionary<string, List<PrinterInfo>> buildings;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            buildings = PrinterInfo.getPrinterList();
            foreach (string code in buildings.Keys)
                buildingBox.Items.Add(code);
        }

        // lists the chosen building's printers by name
        private void buildingBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            printerList.Items.Clear();
            foreach (PrinterInfo printer in buildings[(string)buildingBox.SelectedItem])
                printerList.Items.Add(printer.name);
        }

        // installs each ticked printer inside one log entry and writes each outcome into the status
        private void installButton_Click(object sender, EventArgs e)
        {
            if (printerList.CheckedIndices.Count == 0)
            {
                statusText.Text = "Tick a printer to install.";
                return;
            }

            List<PrinterInfo> printers = buildings[(string)buildingBox.SelectedItem];
            Printer installer = new Printer();
            Log log = Log.getLog();
            log.startNewEntry();
            statusText.Text = "";
            foreach (int i in printerList.CheckedIndices)
            {
                PrinterInfo printer = printers[i];
                log.add("Installing printer " + printer.name + " (" + printer.address + ", " + printer.driver + ")");
                if (installer.addPrinterNative(printer.name, printer.address, printer.driver) == 0)
                    statusText.AppendText(printer.name + ": installed\r\n");
                else
                    statusText.AppendText(printer.name + ": failed\r\n");
            }
            log.endEntry();
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            Log.getLog().closeLog();
        }
    }
}
