/*
 * Runs the CRPT and OMS calls of ApiHelper once, in a fixed order, against the address given as
 * the first argument or the CrptAddress app setting. One SettingsConnectionOMS is built from app
 * settings and goes through the CryptoPro check. Then it gets a markirovka and an ISMP token, each
 * written back into that object, so the later calls that take the whole object or one of its
 * connections see them. The orders are listed with the buffer status of each one's first GTIN. Two
 * code blocks of the first order are saved to a file, and the product card of the first code is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using DataLibrary;
using log4net.Config;
using SelleRio;
using SelleRio.Common;
using SelleRio.UI.Models;

namespace DataLibraryExample
{
    /// <summary>
    /// Signs in to the CRPT services, lists the OMS orders, fetches marking codes of the first one and the product card of a code
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Configures log4net from the program's .config file before any ApiHelper call runs.
            XmlConfigurator.Configure();
            // An argument takes the place of the setting, and both APIs are then served from that
            // one address.
            string address = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["CrptAddress"];
            ApiHelper.MarkirovkaAddress = ApiHelper.IsmpAddress = address;

            SettingsConnectionOMS oms = new SettingsConnectionOMS
            {
                Host = address,
                OMSID = ConfigurationManager.AppSettings["OmsId"],
                ConnectionID = ConfigurationManager.AppSettings["ConnectionId"],
                Certificate = "Пример",
                CertificateThumbprint = "0000000000000000000000000000000000000000",
                TypeMarking = TypeMarking.Shoes
            };
            // The returned settings replace the local object; the two Error values printed next
            // are read from it.
            oms = ApiHelper.ConnectionWithCryptoPro(oms, ApiHelper.DefaultCryptoProFolder());
            Console.WriteLine("csptest (markirovka): " + oms.Markirovka.Error);
            Console.WriteLine("csptest (ismp): " + oms.ISMP.Error);

            Console.WriteLine("csptest cannot start here: GetToken gets a placeholder signature in its place.");
            // GetToken takes its signing data from CryptoData, so both connections get it before
            // either token request.
            oms.Markirovka.CryptoData = oms.ISMP.CryptoData = "placeholder signature";
            oms.Markirovka = ApiHelper.GetToken(ApiHelper.API.markirovka, oms.Markirovka, oms.ConnectionID);
            oms.ISMP = ApiHelper.GetToken(ApiHelper.API.ismp, oms.ISMP, oms.ConnectionID);
            Console.WriteLine("Tokens: markirovka {0}, ismp {1}", oms.Markirovka.Token, oms.ISMP.Token);

            // A null answer from Ping is printed as OK; any other text is printed as it stands.
            Console.WriteLine("Ping: " + (ApiHelper.Ping(oms.Host, oms.OMSID, oms.ISMP.Token, oms.TypeMarking) ?? "OK"));

            List<OrderInfo> orders = ApiHelper.GetOrders(oms).OrderInfos;
            foreach (OrderInfo order in orders)
            {
                // Only the GTIN of each order's first buffer is queried.
                BufferStatusFromOrder status = ApiHelper.GetBufferStatusFromOrder(oms, order.OrderId, order.Buffers[0].GTIN);
                OrderUserData shown = new OrderUserData(status, order.CreatedTimestamp, order.ProductGroupType);
                Console.WriteLine("{0} {1} {2:g} {3} {4}: {5} of {6} available", shown.OrderId, shown.GTIN, shown.DateTimeOrdered, shown.Group, shown.Status, shown.Available, shown.TotalQuantity);
            }

            // Returns when there are no orders, because the steps below read orders[0].
            if (orders.Count == 0)
            {
                return;
            }
            string gtin = orders[0].Buffers[0].GTIN;
            // The file name carries the local time to the second, so runs a second apart write
            // separate files; each block asks for 2 codes.
            DataFormGetCI form = new DataFormGetCI { FileName = "codes-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".txt", Quantity = 2 };
            ApiCI first = ApiHelper.getCIFromOrder(oms, orders[0].OrderId, gtin, form.Quantity, form.LastBlockId);
            // The second request passes the first block's id as the last one received, so it asks
            // for the block that follows it rather than the same one.
            form.LastBlockId = first.BlockId;
            ApiCI second = ApiHelper.getCIFromOrder(oms, orders[0].OrderId, gtin, form.Quantity, form.LastBlockId);
            form.CurrentBlockId = second.BlockId;
            // Both blocks' codes are written one per line, first block first, so two blocks of 2
            // codes give 4 lines.
            Utils.WriteFile(form.FileName, string.Join(Environment.NewLine, first.Codes.Concat(second.Codes)));
            Console.WriteLine("Blocks {0} and {1}: codes saved to {2}", first.BlockId, second.BlockId, form.FileName);

            // The card is requested for the first saved code over the markirovka connection, which
            // is why the first block must hold at least one code.
            ApiHelper.ProductCard card = ApiHelper.GetProductCard(new List<string> { first.Codes[0] }, oms.Markirovka);
            Console.WriteLine("Card of {0}: gtin {1}, {2}, {3}", card.cisInfo.requestedCis, card.cisInfo.gtin, card.cisInfo.productGroup, card.cisInfo.status);
        }
    }
}
