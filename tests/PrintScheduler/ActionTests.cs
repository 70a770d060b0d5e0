/*
 * Runs each PrintScheduler action against the service that StandInFixture hosts, using its
 * Label.btw document and temp folder. RunSynchronous returns the finished result. Run starts the
 * action, and Wait or Result gets the outcome later. The tests check statuses, messages, the print
 * log, images written to disk, and the failures for unknown printers, missing files, overwrite
 * refusal and empty names.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Seagull.Services.PrintScheduler;
using Xunit;

namespace ProofsAndAlgorithms.Tests.PrintScheduler
{
    /// <summary>
    /// This class shares the "PrintScheduler" collection with ServiceTests, so one StandInFixture
    /// serves both and their tests run one at a time.
    /// </summary>
    [Collection("PrintScheduler")]
    public class ActionTests
    {
        private readonly StandInFixture _standIn;

        public ActionTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        private string NewFile(string name)
        {
            // The Guid prefix gives each call a new path in the shared folder, so tests never meet
            // each other's files.
            return Path.Combine(_standIn.Folder, Guid.NewGuid() + name);
        }

        [Fact]
        public void GetPrintersListsPrintersOfTheService()
        {
            GetPrintersResult result = new GetPrintersAction().RunSynchronous();

            Assert.Equal(ActionStatus.Success, result.Status);
            Assert.Equal(new[] { "Zebra ZT410", "Godex G500" }, result.Printers);
        }

        [Fact]
        public void GetPrinterInfoGivesTheNamedPrinter()
        {
            GetPrinterInfoResult result = new GetPrinterInfoAction("Godex G500").RunSynchronous();

            Assert.Equal(ActionStatus.Success, result.Status);
            Assert.Equal(new[] { "Godex G500", "LPT1", "Godex G500", "Офис", "Ценники" },
                new[] { result.Name, result.Port, result.Model, result.Location, result.Comment });
        }

        [Fact]
        public void PrintSendsDocumentDataAndSetupToThePrinter()
        {
            string jobName = "job " + Guid.NewGuid();
            // The unique JobName lets the test pick this job's line out of a print log that other
            // runs also write.
            PrintAction action = new PrintAction(_standIn.Document) { JobName = jobName, SaveAfterPrint = true, SaveAfterPrintOptions = PrintAction.SaveWhenPrintOption.IfSerialized };
            action.Document.DataEntryFields.Add("GTIN", "04601234567893");
            action.Document.DataEntryFields.Add("Serial", "5bq9UQ");
            action.Document.NamedDataSourceFields.Add("Codes", "codes.csv");
            action.Document.QueryPromptFields.Add("Order", "1");
            action.Document.GlobalDataFields.Add("Shift", "2");
            action.Document.PrintSetup.Printer = "Zebra ZT410";
            action.Document.PrintSetup.SerialNumbers = 2;
            action.Document.PrintSetup.CopiesPerSerialNumber = 3;

            PrintActionResult result = action.RunSynchronous();

            Assert.Equal(ActionStatus.Success, result.Status);
            Assert.Equal(ActionMessage.MessageSeverity.Information, result.Messages.Single().Severity);
            // print.log in the test base directory gets one tab-separated line per job; Single
            // fails if more than one line names this job.
            string line = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "print.log")).Single(l => l.Contains(jobName));
            // The line carries the printer, the document path, serial numbers and copies, and the
            // data-entry fields in the order added. The named data source, query prompt and global
            // fields are not part of it.
            Assert.Contains("\tZebra ZT410\t" + _standIn.Document + "\tserial numbers 2, copies 3\tGTIN=04601234567893, Serial=5bq9UQ", line);
        }

        [Fact]
        public void ExportDocumentToImageWritesTheImage()
        {
            string file = NewFile(".png");
            ExportDocumentToImageAction action = new ExportDocumentToImageAction(_standIn.Document, file);
            action.Image.ImageType = ExportImage.ExportImageType.PNG;
            // The resolution becomes the image's pixel size, 120 by 60.
            action.Image.ImageResolution = new ExportImage.Resolution(120, 60);

            Assert.Equal(ActionStatus.Success, action.RunSynchronous().Status);
            using (Bitmap image = new Bitmap(file))
            {
                Assert.Equal(ImageFormat.Png, image.RawFormat);
                Assert.Equal(new Size(120, 60), image.Size);
            }
        }

        [Fact]
        public void ExportPrintPreviewWritesAnImagePerPage()
        {
            string directory = NewFile("previews");
            // The range "1-2,4" selects pages 1, 2 and 4, which gives 3 previews, and %PageNumber%
            // in the file name becomes each page number.
            ExportPrintPreviewToImageAction action = new ExportPrintPreviewToImageAction(_standIn.Document, directory, "Page%PageNumber%.png") { PageRange = "1-2,4" };
            action.ImageTemplate.ImageType = ExportImage.ExportImageType.PNG;
            // The background colour shows in the corner pixel of each page image.
            action.ImageTemplate.BackgroundColor = Color.Red;

            ExportPrintPreviewToImageResult result = action.RunSynchronous();

            Assert.Equal(ActionStatus.Success, result.Status);
            Assert.Equal(3, result.NumberOfPreviews);
            Assert.Equal(new[] { "Page1.png", "Page2.png", "Page4.png" }, Directory.GetFiles(directory).Select(Path.GetFileName).OrderBy(n => n));
            using (Bitmap image = new Bitmap(Path.Combine(directory, "Page4.png")))
            {
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(0, 0).ToArgb());
            }
        }

        [Fact]
        public void BtXmlRunsTheScript()
        {
            BtXmlAction action = new BtXmlAction { XmlString = "<XMLScript Version=\"2.0\"><Command Name=\"Job1\"><Print><Format>Label.btw</Format></Print></Command></XMLScript>" };

            BtXmlResult result = action.RunSynchronous();

            Assert.Equal(ActionStatus.Success, result.Status);
            // The response echoes the command by its Name, as an empty element.
            Assert.Contains("<Command Name=\"Job1\" />", result.XmlResponse);
        }

        [Fact]
        public void QueryDocumentFillsKnownParametersAndWarnsOfOthers()
        {
            QueryDocumentAction action = new QueryDocumentAction { DocumentName = _standIn.Document };
            // Name and Size are known parameters; Size is a long, 5, the byte length of "label".
            // Copies is unknown, so it maps to null and adds one Warning while the status stays
            // Success.
            action.RequestParameters.Add("Name");
            action.RequestParameters.Add("Size");
            action.RequestParameters.Add("Copies");

            QueryDocumentResult result = action.RunSynchronous();

            Assert.Equal(ActionStatus.Success, result.Status);
            Assert.Equal("Label.btw", result.Parameters["Name"]);
            Assert.Equal(5L, result.Parameters["Size"]);
            Assert.Null(result.Parameters["Copies"]);
            Assert.Equal(ActionMessage.MessageSeverity.Warning, result.Messages.Single().Severity);
        }

        [Fact]
        public void RunWaitAndResult()
        {
            GetPrintersAction action = new GetPrintersAction();
            // Run returns at once, and Wait(30000) is true if the action ends within 30 seconds.
            action.Run();

            Assert.True(action.Wait(30000));
            Assert.Equal(ActionStatus.Success, action.Result.Status);
        }

        [Fact]
        public void CancellationTokenCancelsTheWait()
        {
            // A 30-second polling interval keeps the job waiting, so the token cancelled after 500
            // ms ends it first.
            PrintAction action = new PrintAction(_standIn.Document) { PollingSleepTime = TimeSpan.FromSeconds(30) };
            CancellationTokenSource source = new CancellationTokenSource();
            action.Run(source.Token);
            source.CancelAfter(500);

            Assert.Equal(ActionStatus.Cancelled, action.Result.Status);
        }

        [Fact]
        public void UnknownPrinterAndMissingDocumentFail()
        {
            // For GetPrinterInfoAction the unknown name appears in the exception. For PrintAction
            // it appears in the single message of a Failure result.
            Assert.Contains("HP LaserJet", new GetPrinterInfoAction("HP LaserJet").RunSynchronous().Exception.Message);

            PrintAction unknownPrinter = new PrintAction(_standIn.Document);
            unknownPrinter.Document.PrintSetup.Printer = "HP LaserJet";
            PrintActionResult result = unknownPrinter.RunSynchronous();
            Assert.Equal(ActionStatus.Failure, result.Status);
            Assert.Contains("HP LaserJet", result.Messages.Single().Text);

            // A document path that does not exist fails with an ActionException whose ErrorCode is
            // FileNotFound.
            result = new PrintAction(NewFile("missing.btw")).RunSynchronous();
            Assert.Equal(ActionStatus.Failure, result.Status);
            Assert.Equal(ActionException.PrintEngineExceptionErrorCode.FileNotFound, Assert.IsType<ActionException>(result.Exception).ErrorCode);
        }

        [Fact]
        public void DoNotOverwriteKeepsAnExistingImage()
        {
            string file = NewFile(".jpg");
            File.WriteAllText(file, "kept");
            // With DoNotOverwrite, an existing target makes the export fail and leaves the file's
            // content as it was.
            ExportDocumentToImageAction action = new ExportDocumentToImageAction(_standIn.Document, file) { OverwriteOption = OverwriteOptions.DoNotOverwrite };

            Assert.Equal(ActionStatus.Failure, action.RunSynchronous().Status);
            Assert.Equal("kept", File.ReadAllText(file));
        }

        [Fact]
        public void EmptyNamesAreRejected()
        {
            // BtXmlAction without XmlString fails when run. The other cases reject empty or blank
            // names as soon as the constructor or property setter receives them.
            Assert.Throws<ArgumentException>(() => new BtXmlAction().RunSynchronous());
            Assert.Throws<ArgumentException>(() => new PrintAction(" "));
            Assert.Throws<ArgumentException>(() => new QueryDocumentAction { DocumentName = "" });
            Assert.Throws<ArgumentException>(() => new ExportDocumentToImageAction("", "image.jpg"));
            Assert.Throws<ArgumentException>(() => new ExportDocumentToImageAction(_standIn.Document, ""));
            Assert.Throws<ArgumentException>(() => new ExportPrintPreviewToImageAction(_standIn.Document, _standIn.Folder, ""));
        }
    }
}
