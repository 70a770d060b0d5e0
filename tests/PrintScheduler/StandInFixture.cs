/*
 * Hosts the print scheduler service on port 5161 as "Service" for the whole PrintScheduler
 * collection. It also creates a temp folder holding Label.btw with five bytes of text, which
 * QueryDocument reports as its Size. Dispose closes the host but leaves the folder in place.
 */
using System;
using System.IO;
using System.ServiceModel;
using PrintSchedulerStandIn;
using Xunit;

namespace ProofsAndAlgorithms.Tests.PrintScheduler
{
    /// <summary>
    /// The Print Scheduler stand-in at the endpoint of App.config, and a document on its machine
    /// </summary>
    public class StandInFixture : IDisposable
    {
        private readonly ServiceHost _host = PrintSchedulerStandInService.Open(5161, "Service");

        public StandInFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Folder);
            Document = Path.Combine(Folder, "Label.btw");
            File.WriteAllText(Document, "label");
        }

        public string Folder { get; }

        public string Document { get; }

        public void Dispose()
        {
            _host.Close();
        }
    }

    [CollectionDefinition("PrintScheduler")]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
    }
}
