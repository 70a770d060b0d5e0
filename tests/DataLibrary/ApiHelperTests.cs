/*
 * Tests ApiHelper against the local service that CrptFixture starts on a free loopback port, using
 * the fixture's settings, which already hold ISMP and Markirovka tokens. The tests cover
 * connection field checks, sign-in through GetCertData and GetToken, Ping, order and buffer
 * queries, drawing codes in blocks, product cards, and how Utils.HandleWebException shows errors.
 * Several tests draw codes from the same OrderId and Gtin, so the buffer shrinks as the tests run.
 * Tests that depend on a count read it themselves just before drawing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DataLibrary;
using SelleRio;
using SelleRio.Common;
using SelleRio.UI.Models;
using Xunit;

namespace ProofsAndAlgorithms.Tests.DataLibrary
{
    /// <summary>
    /// The "Crpt" collection makes xUnit create one CrptFixture for every class in it and run those
    /// tests one at a time, so codes taken by one test are gone for the next.
    /// </summary>
    [Collection("Crpt")]
    public class ApiHelperTests
    {
        /// <summary>
        /// Codes drawn for this GTIN start with "01", then the GTIN, then "21", which is the prefix
        /// the block test counts.
        /// </summary>
        private const string Gtin = "04601234567893";
        /// <summary>
        /// This is the order that tests draw codes from, and GetOrders lists it first.
        /// </summary>
        private const string OrderId = "b024ae09-ef7c-449e-b461-05d8eb116c79";

        /// <summary>
        /// These are shared fixture settings; tests read their tokens and never replace them.
        /// </summary>
        private readonly SettingsConnectionOMS _settings;

        public ApiHelperTests(CrptFixture crpt)
        {
            _settings = crpt.Settings;
        }

        [Fact]
        public void ConnectionWithCryptoProNamesTheEmptyField()
        {
            // Each call leaves out exactly one of ConnectionID, Host and Certificate, and the
            // expected Error names that one field.
            Assert.Equal("Поле ID соединения не заполнено!", ApiHelper.ConnectionWithCryptoPro(new SettingsConnectionOMS { Host = "h", Certificate = "c" }, null).Error);
            Assert.Equal("Поле Хост не заполнено!", ApiHelper.ConnectionWithCryptoPro(new SettingsConnectionOMS { ConnectionID = "id", Certificate = "c" }, null).Error);
            Assert.Equal("Не указан сертификат для подписи!", ApiHelper.ConnectionWithCryptoPro(new SettingsConnectionOMS { ConnectionID = "id", Host = "h" }, null).Error);
        }

        [Fact]
        public void GetCertDataTakesTheKeyThenReportsTheCsptestLaunchError()
        {
            // With a null folder, the key request succeeds and fills UUID and Data, but csptest
            // can't be launched. Token therefore stays null and Error holds the launch message.
            ConnectionData connection = ApiHelper.GetCertData(ApiHelper.API.ismp, new ConnectionData(), null, "thumbprint", CrptFixture.ConnectionId, true);

            Assert.True(Guid.TryParse(connection.UUID, out _));
            Assert.NotEmpty(connection.Data);
            Assert.Null(connection.Token);
            Assert.NotNull(connection.Error);
            // Calling csptestDataSigning with the same data and thumbprint gives the same text, so
            // GetCertData passes the signing error through unchanged.
            Assert.Equal(ApiHelper.csptestDataSigning(null, connection.Data, "thumbprint", true), connection.Error);
        }

        [Fact]
        public void GetTokenSignsInToBothServicesOrGivesTheServerError()
        {
            // These tokens come from the fixture's sign-in with the signature "signature".
            Assert.NotNull(_settings.ISMP.Token);
            Assert.NotNull(_settings.Markirovka.Token);

            // An empty signature makes the server refuse. The expected Error is the server's own
            // message after a fixed prefix, and no token is set.
            ConnectionData refused = CrptFixture.SignIn(ApiHelper.API.markirovka, "");
            Assert.Null(refused.Token);
            Assert.Equal("Сервер возвратил ошибку: Ключ не выдан этим сервисом или подпись пуста", refused.Error);
        }

        [Fact]
        public void DefaultCryptoProFolderFindsCsptest()
        {
            // The folder itself is never created. The file is written at folder plus
            // "\\csptest.exe", the same string DefaultCryptoProFolder returns when that file
            // exists, and it returns null when the file does not exist.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            File.WriteAllText(folder + "\\csptest.exe", "");

            Assert.Equal(folder + "\\csptest.exe", ApiHelper.DefaultCryptoProFolder(folder));
            Assert.Null(ApiHelper.DefaultCryptoProFolder(folder + "-missing"));
        }

        [Fact]
        public void PingChecksOmsIdAndToken()
        {
            // Ping returns null on success and "Ping Error" for an unknown OMS id. It returns text
            // containing status 400 when given the Markirovka token, which this OMS refuses.
            Assert.Null(ApiHelper.Ping(_settings.Host, _settings.OMSID, _settings.ISMP.Token, _settings.TypeMarking));
            Assert.Equal("Ping Error", ApiHelper.Ping(_settings.Host, "another-oms", _settings.ISMP.Token, _settings.TypeMarking));
            Assert.Contains("400", ApiHelper.Ping(_settings.Host, _settings.OMSID, _settings.Markirovka.Token, _settings.TypeMarking));
        }

        [Fact]
        public void OrdersWithTheirBufferStatusForDisplay()
        {
            // OrdersAnswer carries the OMS id and the orders in the order the service lists them.
            ApiHelper.OrdersAnswer orders = ApiHelper.GetOrders(_settings);
            Assert.Equal(CrptFixture.OmsId, orders.OmsId);
            Assert.Equal(new[] { OrderId, "3a7c5b0e-6f1d-4c2a-9e8b-1d2f3a4b5c6d" }, orders.OrderInfos.Select(o => o.OrderId));

            // The second order is used because only OrderId loses codes in these tests, so here
            // Available still equals TotalQuantity (4).
            OrderInfo order = orders.OrderInfos[1];
            BufferStatusFromOrder status = ApiHelper.GetBufferStatusFromOrder(_settings, order.OrderId, order.Buffers[0].GTIN);
            // OrderUserData joins the buffer status with the order's creation time and product
            // group for display.
            OrderUserData shown = new OrderUserData(status, order.CreatedTimestamp, order.ProductGroupType);

            Assert.Equal(new object[] { order.OrderId, CrptFixture.OmsId, "04607654321096", 4, "shoes", "ACTIVE", 4 },
                new object[] { shown.OrderId, shown.OmsId, shown.GTIN, shown.TotalQuantity, shown.Group, shown.Status, shown.Available });
            // CreatedTimestamp is in Unix milliseconds, and DateTimeOrdered is its local time. The
            // expected value is converted the same way, so the check holds in any time zone.
            Assert.Equal(DateTimeOffset.FromUnixTimeMilliseconds(1765270800000).LocalDateTime, shown.DateTimeOrdered);
        }

        [Fact]
        public void CodesLeaveTheBufferInBlocksAndAreSaved()
        {
            // The count is read right before drawing, so the final check does not depend on codes
            // taken by earlier tests.
            int available = ApiHelper.GetBufferStatusFromOrder(_settings, OrderId, Gtin).AvailableCodes;

            ApiCI first = ApiHelper.getCIFromOrder(_settings, OrderId, Gtin, 3);
            // Passing the previous block id asks for the next block: 2 new codes under a new
            // BlockId.
            ApiCI second = ApiHelper.getCIFromOrder(_settings, OrderId, Gtin, 2, first.BlockId);
            // Repeating the same request with the same previous block id returns the same 2 codes
            // and takes none from the buffer. For example, with 10 available the count ends at 10
            // - 3 - 2 = 5.
            ApiCI resent = ApiHelper.getCIFromOrder(_settings, OrderId, Gtin, 2, first.BlockId);

            // All 5 codes are distinct and carry the GTIN prefix, so the two blocks do not
            // overlap.
            Assert.Equal(5, first.Codes.Concat(second.Codes).Distinct().Count(code => code.StartsWith("01" + Gtin + "21")));
            Assert.NotEqual(first.BlockId, second.BlockId);
            Assert.Equal(second.Codes, resent.Codes);
            Assert.Equal(available - 5, ApiHelper.GetBufferStatusFromOrder(_settings, OrderId, Gtin).AvailableCodes);

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            // The codes are written one per line, so reading the lines back must give the same
            // array in the same order.
            Utils.WriteFile(file, string.Join(Environment.NewLine, first.Codes));
            Assert.Equal(first.Codes, File.ReadAllLines(file));
        }

        [Fact]
        public void MoreCodesThanLeftAreRefused()
        {
            // Asking for 1000 codes exceeds what is left, so the service answers 400 and
            // getCIFromOrder throws the WebException instead of returning an ApiCI.
            WebException error = Assert.Throws<WebException>(() => ApiHelper.getCIFromOrder(_settings, OrderId, Gtin, 1000));
            Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)error.Response).StatusCode);
        }

        [Fact]
        public void ProductCardOfKnownAndUnknownCode()
        {
            // A freshly drawn code is used so the card is for a code the service has issued; this
            // also takes one more code from the buffer.
            string code = ApiHelper.getCIFromOrder(_settings, OrderId, Gtin, 1).Codes[0];

            ApiHelper.ProductCard card = ApiHelper.GetProductCard(new List<string> { code }, _settings.Markirovka);
            Assert.Equal(new[] { code, Gtin, "shoes", "EMITTED" }, new[] { card.cisInfo.cis, card.cisInfo.gtin, card.cisInfo.productGroup, card.cisInfo.status });
            Assert.Null(card.errorMessageN);

            // A well-formed code that was never issued gives an errorMessageN in place of card
            // data.
            Assert.Equal("Код маркировки не найден", ApiHelper.GetProductCard(new List<string> { "0104601234567893210000000000000" }, _settings.Markirovka).errorMessageN);
        }

        [Fact]
        public void HandleWebExceptionShowsABoxPerGlobalError()
        {
            // With a bad token and an unknown order, the server's answer holds two global errors.
            // HandleWebException shows one box for each, in that order, each titled "Ошибка".
            WebException error = Assert.Throws<WebException>(() =>
                ApiHelper.getCIFromOrder(_settings.Host, _settings.OMSID, "no token", TypeMarking.Shoes, "no-order", Gtin, 1));
            Assert.Equal(new[] { "Ошибка: Токен клиента не действителен", "Ошибка: Заказ no-order с GTIN " + Gtin + " не найден" }, Shown(error));

            // no server answers, so the exception holds no response: its own message is shown
            WebException unreachable = Assert.Throws<WebException>(() =>
                ApiHelper.getCIFromOrder("http://127.0.0.1:" + Ports.Free(), _settings.OMSID, "no token", TypeMarking.Shoes, "no-order", Gtin, 1));
            Assert.Equal(new[] { "Ошибка: " + unreachable.Message }, Shown(unreachable));
        }

        /// <summary>
        /// Runs Utils.HandleWebException on its own STA thread and returns, in display order, the
        /// title and text of every message box it opened. A timer on that thread closes each box
        /// after recording it, so each modal box returns and the next one can open.
        /// </summary>
        private static List<string> Shown(WebException error)
        {
            List<string> shown = new List<string>();
            Thread ui = new Thread(() =>
            {
                // A WinForms timer ticks on its creating thread through the message loop that the
                // modal box runs. It therefore fires while HandleWebException is blocked inside
                // the box.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (sender, e) =>
                {
                    // OpenForms is copied first because Close removes forms from that collection
                    // during the loop.
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // Mono's MessageBox is a form holding its text in msgbox_text
                        shown.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                Utils.HandleWebException(error);
                timer.Dispose();
            });
            // The apartment state must be set before Start, and WinForms dialogs need STA.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Join waits for the thread to finish, so the list, which only the ui thread fills, is
            // complete before it is returned.
            ui.Join();
            return shown;
        }
    }
}
