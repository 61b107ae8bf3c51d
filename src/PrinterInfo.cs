using System;
using System.Collections.Generic;
using System.IO;

namespace NinjaPrinterInstaller
{
    // Holds information for a user printer
    class PrinterInfo
    {

        // printer object is made up of a Printer, printer ip address, printer driver
        // basically informatio needed to install a printer
        public string name;
        public string address;
        public string driver;
 
        // set info
        public PrinterInfo(string name, string address, string driver)
        {
            this.name = name;
            this.address = address;
            this.driver = driver;
        }

        // printers.txt has the associated format
        // [printer name],[printer ip address],[printer driver],[building short number]
        public static Dictionary<string, List<PrinterInfo>> getPrinterList()
        {
            Dictionary<string, List<PrinterInfo>> buildings = new Dictionary<string, List<PrinterInfo>>();
            // Path is relative to the current directory.
            StreamReader f = new StreamReader(Path.GetFullPath("drv\\printers.txt"));
            string line;
            while ((line = f.ReadLine()) != null)
            {
                char[] split = { ',' };
                string[] words = line.Split(split);
                // Lines without exactly four comma fields are skipped silently, so names or
                // addresses holding commas are dropped.
                if (words.Length == 4)
                {
                    string name, addr, drv, code;
                    name = words[0];
                    addr = words[1];
                    drv = words[2];
                    code = words[3];

                    PrinterInfo printer = new PrinterInfo(name, addr, drv);
                    List<PrinterInfo> printerList;
                    // Groups by the fourth field as written, case sensitive, keeping file order
                    // within each building.
                    if (buildings.TryGetValue(code, out printerList))
                    {
                        //the building is listed, so let's add this printer
                        printerList.Add(printer);
                    }
                    else
                    {
                        printerList = new List<PrinterInfo>();
                        printerList.Add(printer);
                        buildings.Add(code, printerList); //this is a new building
                    }
                }
            }
            f.Close();

            return buildings;
        }

        private void addBuildings(Dictionary<string, List<PrinterInfo>> buildings)
        {
        }
    }
}
