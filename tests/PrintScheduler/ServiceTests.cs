/*
 * Tests PrintSchedulerServiceManager and PrintSchedulerServiceSettings. This covers loading
 * settings XML to start and stop print engines, saving and loading settings on the default service
 * and on a named instance, and XML round trips of each settings section.
 */
using System.ServiceModel;
using PrintSchedulerStandIn;
using Seagull.Services.PrintScheduler;
using Xunit;

namespace ProofsAndAlgorithms.Tests.PrintScheduler
{
    /// <summary>
    /// Sharing the collection with ActionTests means these tests run while StandInFixture's service
    /// is open and never alongside ActionTests.
    /// </summary>
    [Collection("PrintScheduler")]
    public class ServiceTests
    {
        [Fact]
        public void ManagerStartsAndStopsEnginesOfLoadedSettings()
        {
            PrintSchedulerServiceSettings settings = new PrintSchedulerServiceSettings();
            settings.PrintEngine.NumberOfPrintEngines = 3;
            PrintSchedulerServiceManager manager = new PrintSchedulerServiceManager();

            // After loading settings with 3 engines, Start runs 3 of them, and Stop with a 1000 ms
            // wait brings the count to 0.
            Assert.True(manager.LoadServiceSettingsDocument(settings.ToXml()));
            manager.Start();
            Assert.Equal(3, manager.RunningPrintEngines);
            manager.Stop(1000, false);
            Assert.Equal(0, manager.RunningPrintEngines);
            manager.Start();

            // An unclosed root element is not valid XML, so loading returns false rather than
            // throwing.
            Assert.False(manager.LoadServiceSettingsDocument("<PrintSchedulerServiceSettings>"));
        }

        [Fact]
        public void SettingsSaveLoadAndXml()
        {
            PrintSchedulerServiceSettings settings = new PrintSchedulerServiceSettings();
            settings.Cache.OpenDocumentLimit = 7;
            settings.PrintEngine.RestartEngineMethod = RestartEngineMethod.EveryHour;
            settings.Recovery.ResendFailedJobsRetries = 4;
            settings.Save();

            // A new settings object reads back the saved values, so they come from where Save
            // stored them, not from the first object.
            PrintSchedulerServiceSettings loaded = new PrintSchedulerServiceSettings();
            loaded.Load();
            Assert.Equal(7, loaded.Cache.OpenDocumentLimit);
            Assert.Equal(RestartEngineMethod.EveryHour, loaded.PrintEngine.RestartEngineMethod);
            Assert.Equal(4, loaded.Recovery.ResendFailedJobsRetries);

            // Each FromXML call must rebuild, from that section's ToXml output, the value set
            // before saving.
            Assert.Equal(7, PrintSchedulerServiceSettings.FromXML(loaded.ToXml()).Cache.OpenDocumentLimit);
            Assert.Equal(7, PrintSchedulerServiceCacheSettings.FromXML(loaded.Cache.ToXml()).OpenDocumentLimit);
            Assert.Equal(RestartEngineMethod.EveryHour, PrintSchedulerServicePrintEngineSettings.FromXML(loaded.PrintEngine.ToXml()).RestartEngineMethod);
            Assert.Equal(4, PrintSchedulerServiceRecoverySettings.FromXML(loaded.Recovery.ToXml()).ResendFailedJobsRetries);
        }

        [Fact]
        public void SettingsSaveAndLoadReachTheNamedInstance()
        {
            int port = Ports.Free();
            // A second instance named "Warehouse" runs on its own free port, and the settings
            // reach it through ServerName, PortNumber and InstanceName.
            ServiceHost host = PrintSchedulerStandInService.Open(port, "Warehouse");
            try
            {
                PrintSchedulerServiceSettings settings = new PrintSchedulerServiceSettings { ServerName = "localhost", PortNumber = port, InstanceName = "Warehouse" };
                settings.Cache.OpenDocumentLimit = 9;
                settings.Save();

                PrintSchedulerServiceSettings loaded = new PrintSchedulerServiceSettings { ServerName = "localhost", PortNumber = port, InstanceName = "Warehouse" };
                loaded.Load();
                Assert.Equal(9, loaded.Cache.OpenDocumentLimit);
            }
            finally
            {
                // Closing in finally frees the port even when an assertion fails.
                host.Close();
            }
        }
    }
}
