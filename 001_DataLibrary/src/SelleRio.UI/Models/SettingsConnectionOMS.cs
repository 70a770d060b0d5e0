/*
 * Settings of one OMS connection plus sign-in state per service: ConnectionWithCryptoPro fills
 * ISMP and Markirovka, and the order and code requests read Host, OMSID, TypeMarking and
 * ISMP.Token. Clone copies both ConnectionData objects so their state can change independently,
 * while the TypeMarking reference is shared.
 */
using System;

namespace SelleRio.UI.Models
{
    public class SettingsConnectionOMS
    {
        public TypeMarking TypeMarking { get; set; } = SelleRio.TypeMarking.Light;
        public string Host { get; set; }
        public string OMSID { get; set; }
        public string ConnectionID { get; set; }
        public DateTime ConnectionBeginTimes { get; set; }
        public ConnectionData ISMP { get; set; } = new ConnectionData();
        public ConnectionData Markirovka { get; set; } = new ConnectionData();
        public string Certificate { get; set; }
        public string CertificateThumbprint { get; set; }
        /// <summary>
        /// Selects the -my store flag in csptestDataSigning when true and -MY when false.
        /// </summary>
        public bool CertCurrentUser { get; set; } = true;
        public string Error { get; set; }

        public SettingsConnectionOMS Clone()
        {
            return new SettingsConnectionOMS() { TypeMarking = this.TypeMarking, Host = this.Host, OMSID = this.OMSID, ConnectionID = this.ConnectionID, ConnectionBeginTimes = this.ConnectionBeginTimes, ISMP = this.ISMP.Clone(), Markirovka = this.Markirovka.Clone(), Certificate = this.Certificate, CertificateThumbprint = this.CertificateThumbprint, CertCurrentUser = this.CertCurrentUser, Error = this.Error };
        }
    }

    /// <summary>
    /// Sign-in state of one service: UUID and Data come from the key request, CryptoData is the
    /// signature, Token the final result and Error the last failure message.
    /// </summary>
    public class ConnectionData
    {
        public string Token { get; set; }
        public string UUID { get; set; }
        public string Data { get; set; }
        public string CryptoData { get; set; }
        public string Error { get; set; }

        public ConnectionData Clone()
        {
            return new ConnectionData() { Token = this.Token, UUID = this.UUID, Data = this.Data, CryptoData = this.CryptoData, Error = this.Error };
        }


    }
}
