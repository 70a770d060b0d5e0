using System;
using CrptStandIn;
using SelleRio;
using SelleRio.Common;
using SelleRio.UI.Models;
using Xunit;

namespace ProofsAndAlgorithms.Tests.DataLibrary
{
    /// <summary>
    /// The CRPT and OMS stand-in, and OMS settings signed in to both of its services
    /// </summary>
    public class CrptFixture : IDisposable
    {
        public const string OmsId = "cdf12109-10d3-11e6-8b6f-0050569977a1";
        public const string ConnectionId = "c8d9e0f1-0000-4000-8000-000000000001";

        private readonly CrptStandInService _standIn;

        public CrptFixture()
        {
            int port = Ports.Free();
            _standIn = CrptStandInService.Start(port);
            ApiHelper.MarkirovkaAddress = ApiHelper.IsmpAddress = "http://127.0.0.1:" + port + "/";
            Settings = new SettingsConnectionOMS { Host = "http://127.0.0.1:" + port, OMSID = OmsId, ConnectionID = ConnectionId, TypeMarking = TypeMarking.Shoes };
            // Both sign-ins run once per collection, because xUnit makes one fixture instance and
            // shares it among all tests marked [Collection("Crpt")].
            Settings.ISMP = SignIn(ApiHelper.API.ismp, "signature");
            Settings.Markirovka = SignIn(ApiHelper.API.markirovka, "signature");
        }

        public SettingsConnectionOMS Settings { get; }

        /// <summary>
        /// GetCertData, then GetToken with the supplied signature in place of the csptest step, which can not start here
        /// </summary>
        public static ConnectionData SignIn(ApiHelper.API service, string signature)
        {
            ConnectionData connection = ApiHelper.GetCertData(service, new ConnectionData(), null, "thumbprint", ConnectionId, true);
            connection.CryptoData = signature;
            return ApiHelper.GetToken(service, connection, ConnectionId);
        }

        public void Dispose()
        {
            _standIn.Stop();
        }
    }

    [CollectionDefinition("Crpt")]
    public class CrptCollection : ICollectionFixture<CrptFixture>
    {
    }
}
