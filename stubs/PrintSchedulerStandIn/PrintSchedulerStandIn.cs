// Stand-in for the BarTender Print Scheduler service, a Windows service that drives BarTender print engines.
// It is not BarTender: it "prints" by appending a line to print.log, exports blank placeholder images with
// System.Drawing, and reads its printers from printers.txt, both beside it. Tasks are carried out at once.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.ServiceModel;
using System.Xml;
using System.Xml.Linq;
using Seagull.Framework.Services;
using Seagull.Services.PrintScheduler;
using Seagull.Services.PrintScheduler.Contracts;

namespace PrintSchedulerStandIn
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class PrintSchedulerStandInService : IPrintSchedulerService
    {
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        private readonly List<PrinterInfo> _printers;
        private readonly Dictionary<Guid, PrintSchedulerTaskResponse> _responses = new Dictionary<Guid, PrintSchedulerTaskResponse>();
        private readonly Dictionary<Guid, PrintSchedulerTask> _tasks = new Dictionary<Guid, PrintSchedulerTask>();
        private ServiceSettingsContract _settings = new ServiceSettingsContract();
        private bool _started = true;

        public PrintSchedulerStandInService()
        {
            _printers = File.ReadAllLines(Path.Combine(Folder, "printers.txt"))
                .Where(line => line.Trim().Length > 0)
                .Select(line => line.Split(';'))
                .Select(f => new PrinterInfo { Name = f[0], Port = f[1], Model = f[2], Location = f[3], Comment = f[4] })
                .ToList();
        }

        /// <summary>
        /// Hosts a new stand-in at http://localhost:{port}/{instanceName}/PrintScheduler, the address WcfClientBase builds
        /// </summary>
        public static ServiceHost Open(int port, string instanceName)
        {
            ServiceHost host = new ServiceHost(new PrintSchedulerStandInService());
            host.AddServiceEndpoint(typeof(IPrintSchedulerService), new BasicHttpBinding { HostNameComparisonMode = HostNameComparisonMode.Exact },
                string.Format("http://localhost:{0}/{1}/PrintScheduler", port, instanceName));
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : ServiceConstants.DefaultServicePort;
            string instanceName = args.Length > 1 ? args[1] : "Service";
            ServiceHost host = Open(port, instanceName);
            Console.WriteLine("Print Scheduler stand-in listening at " + host.Description.Endpoints[0].Address + "; Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }

        #region Tasks

        private void Track(PrintSchedulerTaskResponse response, PrintSchedulerTask task, string error, string information)
        {
            response.ID = Guid.NewGuid();
            task.Response = new List<PrintSchedulerTaskMessage>();
            task.PrintStatus = error == null ? PrintSchedulerTaskStatus.Success : PrintSchedulerTaskStatus.Failure;
            if (error != null || information != null)
            {
                task.Response.Add(new PrintSchedulerTaskMessage
                {
                    Category = "Print Scheduler",
                    Severity = error == null ? MessageSeverity.Information : MessageSeverity.Error,
                    Text = error ?? information
                });
            }
            _responses[response.ID] = response;
            _tasks[response.ID] = task;
        }

        /// <summary>
        /// The error an engine gives for a document that does not exist, else null
        /// </summary>
        private static string MissingDocument(PrintSchedulerTaskResponse response, string document)
        {
            if (File.Exists(document))
            {
                return null;
            }
            response.ExceptionMessage = string.Format("The document '{0}' was not found.", document);
            response.PrintEngineExceptionErrorCode = ActionException.PrintEngineExceptionErrorCode.FileNotFound;
            return response.ExceptionMessage;
        }

        public PrintSchedulerTaskStatus GetTaskStatus(Guid taskId)
        {
            return _tasks[taskId].PrintStatus;
        }

        public void RemoveTask(Guid taskId)
        {
            _responses.Remove(taskId);
            _tasks.Remove(taskId);
        }

        #endregion

        #region Print

        public PrintTaskResponse Print(PrintTaskRequest request)
        {
            PrintSchedulerPrintTask task = request.Task;
            DocumentProperties properties = task.DocumentProperties;
            PrintTaskResponse response = new PrintTaskResponse { PrintTask = task };

            string error = MissingDocument(response, task.Document);
            if (error == null && !string.IsNullOrEmpty(properties.Printer) && _printers.All(p => p.Name != properties.Printer))
            {
                error = string.Format("The printer '{0}' is not installed.", properties.Printer);
            }
            if (error != null)
            {
                Track(response, task, error, null);
                return response;
            }

            string line = string.Format("{0:s}\t{1}\t{2}\t{3}\tserial numbers {4}, copies {5}\t{6}", DateTime.Now, task.JobName, properties.Printer,
                task.Document, properties.SerialNumbers, properties.CopiesPerSerialNumber,
                string.Join(", ", properties.DataEntryFields.Select(f => f.Key + "=" + f.Value)));
            File.AppendAllText(Path.Combine(Folder, "print.log"), line + Environment.NewLine);
            Track(response, task, null, string.Format("Printed '{0}' on '{1}'.", task.Document, properties.Printer));
            return response;
        }

        public PrintTaskResponse GetPrintTask(Guid taskId)
        {
            return (PrintTaskResponse)_responses[taskId];
        }

        #endregion

        #region Export

        private static void WriteBlankImage(PrintSchedulerExportTask task, string fileName, Color background)
        {
            int dpi = task.Resolution.DPI > 0 ? task.Resolution.DPI : 96;
            int width = task.Resolution.Width > 0 ? task.Resolution.Width : 2 * dpi;
            int height = task.Resolution.Height > 0 ? task.Resolution.Height : dpi;
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(background);
                }
                bitmap.Save(fileName, ImageFormatOf(task.ImageType));
            }
        }

        private static ImageFormat ImageFormatOf(ExportImage.ExportImageType imageType)
        {
            switch (imageType)
            {
                case ExportImage.ExportImageType.JPEG:
                    return ImageFormat.Jpeg;
                case ExportImage.ExportImageType.TIFF:
                    return ImageFormat.Tiff;
                case ExportImage.ExportImageType.GIF:
                    return ImageFormat.Gif;
                case ExportImage.ExportImageType.BMP:
                    return ImageFormat.Bmp;
                default:
                    return ImageFormat.Png;
            }
        }

        private static string Overwritten(PrintSchedulerExportTask task, IEnumerable<string> files)
        {
            string existing = files.FirstOrDefault(File.Exists);
            if (task.OverwriteOptions == OverwriteOptions.DoNotOverwrite && existing != null)
            {
                return string.Format("The file '{0}' already exists.", existing);
            }
            return null;
        }

        public ExportFormatToImageResponse ExportFormatToImage(ExportFormatToImageRequest request)
        {
            PrintSchedulerExportFormatToImageTask task = request.ExportFormatToImageTask;
            ExportFormatToImageResponse response = new ExportFormatToImageResponse { ExportFormatToImageTask = task };

            string error = MissingDocument(response, task.LabelFormatFileName) ?? Overwritten(task, new[] { task.FileName });
            if (error == null)
            {
                WriteBlankImage(task, task.FileName, Color.White);
            }
            Track(response, task, error, null);
            return response;
        }

        public ExportFormatToImageResponse GetExportedFormatImage(Guid id)
        {
            return (ExportFormatToImageResponse)_responses[id];
        }

        /// <summary>
        /// The pages of a range such as "1-3,8"; an empty range is the first page
        /// </summary>
        private static List<int> Pages(string pageRange)
        {
            List<int> pages = new List<int>();
            foreach (string part in pageRange.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] bounds = part.Split('-');
                int first = int.Parse(bounds[0]);
                int last = int.Parse(bounds[bounds.Length - 1]);
                pages.AddRange(Enumerable.Range(first, last - first + 1));
            }
            return pages.Count > 0 ? pages : new List<int> { 1 };
        }

        public ExportPrintPreviewToImageResponse ExportPrintPreviewToImages(ExportPrintPreviewToImageRequest request)
        {
            PrintSchedulerExportPrintPreviewToImageTask task = request.ExportPrintPreviewToImageTask;
            ExportPrintPreviewToImageResponse response = new ExportPrintPreviewToImageResponse { ExportPrintPreviewToImageTask = task };

            string template = task.fileNameTemplate;
            List<string> files = Pages(task.PageRange).Select(page => Path.Combine(task.Directory, template.Contains("%PageNumber%")
                ? template.Replace("%PageNumber%", page.ToString())
                : Path.GetFileNameWithoutExtension(template) + page + Path.GetExtension(template))).ToList();

            string error = MissingDocument(response, task.LabelFormatFileName) ?? Overwritten(task, files);
            if (error == null)
            {
                Directory.CreateDirectory(task.Directory);
                files.ForEach(file => WriteBlankImage(task, file, task.BackgroundColor));
                task.NumberOfPreviews = files.Count;
            }
            Track(response, task, error, null);
            return response;
        }

        public ExportPrintPreviewToImageResponse GetExportedPrintPreviewImages(Guid id)
        {
            return (ExportPrintPreviewToImageResponse)_responses[id];
        }

        #endregion

        #region BTXML and document queries

        /// <summary>
        /// Runs no BTXML, where the contract schedules the script: the reply has one element for
        /// each top-level command, copying only its Name attribute, and only malformed XML fails
        /// the task.
        /// </summary>
        public BtBatchTaskResponse SubmitBtBatch(BtBatchTaskRequest request)
        {
            PrintSchedulerBTXMLTask task = request.BtBatchTask;
            BtBatchTaskResponse response = new BtBatchTaskResponse { BtBatchTask = task };
            try
            {
                XElement script = XDocument.Parse(task.XMLScript).Root;
                task.XmlResponse = new XElement("Response",
                    script.Elements().Select(command => new XElement(command.Name.LocalName, command.Attributes("Name")))).ToString();
                Track(response, task, null, null);
            }
            catch (XmlException e)
            {
                Track(response, task, e.Message, null);
            }
            return response;
        }

        public BtBatchTaskResponse GetBtBatchTask(Guid taskId)
        {
            return (BtBatchTaskResponse)_responses[taskId];
        }

        /// <summary>
        /// Reads no document parameters, unlike the service the contract describes: only Name, Size
        /// and LastWriteTime come from the file system, and any other requested name is set to null
        /// with a warning message.
        /// </summary>
        public GetLabelInfoResponse RequestFormatInformation(GetLabelInfoRequest request)
        {
            PrintSchedulerGetDocumentTask task = request.Task;
            GetLabelInfoResponse response = new GetLabelInfoResponse { Task = task };

            string error = MissingDocument(response, task.Format);
            if (error != null)
            {
                Track(response, task, error, null);
                return response;
            }

            FileInfo file = new FileInfo(task.Format);
            Dictionary<string, object> known = new Dictionary<string, object>
            {
                { "Name", file.Name },
                { "Size", file.Length },
                { "LastWriteTime", file.LastWriteTime }
            };
            List<string> unknown = new List<string>();
            foreach (string name in task.Paramaters.Keys.ToList())
            {
                object value;
                if (!known.TryGetValue(name, out value))
                {
                    unknown.Add(name);
                }
                task.Paramaters[name] = value;
            }
            Track(response, task, null, null);
            task.Response.AddRange(unknown.Select(name => new PrintSchedulerTaskMessage
            {
                Category = "Print Scheduler",
                Severity = MessageSeverity.Warning,
                Text = string.Format("The document has no parameter '{0}'.", name)
            }));
            return response;
        }

        public GetLabelInfoResponse GetFormatInformation(Guid id)
        {
            return (GetLabelInfoResponse)_responses[id];
        }

        #endregion

        #region Printers

        public GetPrintersResponse GetPrinters(GetPrintersRequest request)
        {
            return new GetPrintersResponse { Printers = _printers.Select(p => p.Name).ToList() };
        }

        public GetPrinterInfoResponse GetPrinterInfo(GetPrinterInfoRequest request)
        {
            PrinterInfo printer = _printers.FirstOrDefault(p => p.Name == request.PrinterName);
            if (printer == null)
            {
                return new GetPrinterInfoResponse { ExceptionMessage = string.Format("The printer '{0}' is not installed.", request.PrinterName) };
            }
            return new GetPrinterInfoResponse { PrinterInfo = printer };
        }

        #endregion

        #region Service

        /// <summary>
        /// Starts no engines and Stop stops none; only the engine count that GetPrintServiceInfo
        /// reports changes.
        /// </summary>
        public void Start()
        {
            _started = true;
        }

        /// <summary>
        /// Ignores timeout and forceTerminate, although the contract has Stop stop the print
        /// engines.
        /// </summary>
        public void Stop(int timeout, bool forceTerminate)
        {
            _started = false;
        }

        public PrintServiceInfo GetPrintServiceInfo()
        {
            // Reports one engine when the settings leave the engine count unset, and zero after
            // Stop.
            return new PrintServiceInfo { PrintEngineCount = _started ? _settings.PrintEngine_NumberOfPrintEngines ?? 1 : 0 };
        }

        public ServiceSettingsContract ServiceSettings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        public LoadServiceSettingsDocumentResponse LoadServiceSettingsDocument(LoadServiceSettingsDocumentRequest request)
        {
            PrintSchedulerServiceSettings document;
            try
            {
                document = PrintSchedulerServiceSettings.FromXML(request.XmlDocument);
            }
            catch (Exception)
            {
                return new LoadServiceSettingsDocumentResponse { Success = false };
            }

            _settings = new ServiceSettingsContract
            {
                PrintEngine_NumberOfPrintEngines = document.PrintEngine.NumberOfPrintEngines,
                PrintEngine_RestartMethod = (int)document.PrintEngine.RestartEngineMethod,
                PrintEngine_StartupCommand = document.PrintEngine.EngineStartupCommand,
                PrintEngine_DesktopHeap = document.PrintEngine.DesktopHeap,
                PrintEngine_Recoverable = document.PrintEngine.Recoverable,
                PrintEngine_RecoverableQueueName = document.PrintEngine.RecoverableQueueName,
                Cache_OpenDocumentLimit = document.Cache.OpenDocumentLimit,
                Cache_OpenDocumentIdleTime = document.Cache.OpenDocumentIdleTime,
                Cache_OpenDocumentRefreshTime = document.Cache.OpenDocumentRefreshTime,
                Recovery_TerminateAndRestartUnresponsivePrintEngine = document.Recovery.TerminateAndRestartUnresponsivePrintEngine,
                Recovery_TimeBeforeRestartMilliseconds = document.Recovery.TimeBeforeRestartMilliseconds,
                Recovery_ResendFailedJobs = document.Recovery.ResendFailedJobs,
                Recovery_ResendFailedJobsRetries = document.Recovery.ResendFailedJobsRetries
            };
            return new LoadServiceSettingsDocumentResponse { Success = true };
        }

        /// <summary>
        /// Does nothing and returns an empty response, where the contract processes the command
        /// line on the service machine.
        /// </summary>
        public CommandLineTaskResponse ProcessCommandLine(CommandLineTaskRequest commandLineRequest)
        {
            return new CommandLineTaskResponse();
        }

        #endregion
    }
}
