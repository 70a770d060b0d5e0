/*
 * Runs three Print Scheduler actions synchronously, printing each one's status and messages. It
 * lists the printers, prints Label.btw from the program folder to the first printer, then exports
 * the same label to Label.jpg in the temp folder. It stops after the printer list when that action
 * fails or finds no printer.
 */
using System;
using System.IO;
using Seagull.Services.PrintScheduler;

namespace PrintSchedulerExample
{
    /// <summary>
    /// Lists the printers of the Print Scheduler named in App.config, prints a label to the first one and exports it to an image
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            string document = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Label.btw");

            GetPrintersResult printers = new GetPrintersAction().RunSynchronous();
            Write("Printers", printers);
            if (printers.Status != ActionStatus.Success || printers.Printers.Count == 0)
            {
                return;
            }
            Console.WriteLine(string.Join(Environment.NewLine, printers.Printers));

            PrintAction print = new PrintAction(document) { JobName = "Example" };
            // The two data entry values fill the label's fields of those names; the export below
            // reuses them.
            print.Document.DataEntryFields.Add("GTIN", "04601234567893");
            print.Document.DataEntryFields.Add("Serial", "5bq9UQ");
            print.Document.PrintSetup.Printer = printers.Printers[0];
            Write("Print", print.RunSynchronous());

            ExportDocumentToImageAction export = new ExportDocumentToImageAction(document, Path.Combine(Path.GetTempPath(), "Label.jpg"));
            // Hands the print's data entry values to the export, so the image shows the same GTIN
            // and serial as the printed label.
            export.Document.DataEntryFields = print.Document.DataEntryFields;
            Write("Export to " + export.Image.FileName, export.RunSynchronous());
        }

        /// <summary>
        /// Every action result goes through here: the status line first, then each message indented
        /// under it.
        /// </summary>
        private static void Write(string action, PrintSchedulerResults result)
        {
            Console.WriteLine("{0}: {1}", action, result.Status);
            foreach (ActionMessage message in result.Messages)
            {
                Console.WriteLine("  {0}: {1}", message.Severity, message.Text);
            }
        }
    }
}
