// Stand-in for the CRPT services (the markirovka True API and the ИС МП sign-in, product cards) and for the
// OMS (order management station), on 127.0.0.1 only. It checks no signature: a key it issued, signed with any
// non-empty data, gets a token. Its orders come from orders.json beside it; codes are made up as they leave.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrptStandIn
{
    public class CrptStandInService
    {
        private class Block
        {
            public string BlockId { get; set; }
            public List<string> Codes { get; set; }
        }

        private class Order
        {
            public string OrderId { get; set; }
            public string Gtin { get; set; }
            public string ProductGroup { get; set; }
            public long CreatedTimestamp { get; set; }
            public int TotalQuantity { get; set; }
            public List<Block> Blocks { get; } = new List<Block>();
            public int Left { get { return TotalQuantity - Blocks.Sum(b => b.Codes.Count); } }
        }

        private class OrdersFile
        {
            public string OmsId { get; set; }
            public List<Order> Orders { get; set; }
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Random _random = new Random();
        private readonly OrdersFile _oms;
        private readonly HashSet<string> _markirovkaKeys = new HashSet<string>();
        private readonly HashSet<string> _ismpKeys = new HashSet<string>();
        private readonly HashSet<string> _markirovkaTokens = new HashSet<string>();
        private readonly HashSet<string> _ismpTokens = new HashSet<string>();
        private readonly Dictionary<string, Order> _codes = new Dictionary<string, Order>();

        private CrptStandInService()
        {
            _oms = JsonConvert.DeserializeObject<OrdersFile>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "orders.json")));
        }

        /// <summary>
        /// Serves the CRPT services and the OMS at http://127.0.0.1:{port}/
        /// </summary>
        public static CrptStandInService Start(int port)
        {
            CrptStandInService standIn = new CrptStandInService();
            standIn._listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            standIn._listener.Start();
            new Thread(standIn.Listen) { IsBackground = true }.Start();
            return standIn;
        }

        public void Stop()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8780;
            Start(port);
            Console.WriteLine("CRPT and OMS stand-in listening at http://127.0.0.1:{0}/; Ctrl+C stops it.", port);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Listen()
        {
            try
            {
                while (true)
                {
                    Handle(_listener.GetContext());
                }
            }
            catch (Exception) when (!_listener.IsListening)
            {
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();

            if (path == "/api/v3/true-api/auth/key")
            {
                Reply(context, 200, Key(_markirovkaKeys));
            }
            else if (path == "/api/v3/auth/cert/key")
            {
                Reply(context, 200, Key(_ismpKeys));
            }
            else if (path == "/api/v3/true-api/auth/simpleSignIn")
            {
                SignIn(context, body, _markirovkaKeys, _markirovkaTokens);
            }
            else if (path.StartsWith("/api/v3/auth/cert/"))
            {
                SignIn(context, body, _ismpKeys, _ismpTokens);
            }
            else if (path == "/api/v3/true-api/cises/info")
            {
                Cards(context, body);
            }
            else if (path.StartsWith("/api/v2/"))
            {
                Oms(context, path.Substring("/api/v2/".Length));
            }
            else
            {
                Reply(context, 404, new { code = 404, error_message = "Метод не найден", description = path });
            }
        }

        private static void Reply(HttpListenerContext context, int status, object answer)
        {
            byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json;charset=UTF-8";
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        private string RandomText(int length)
        {
            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            return new string(Enumerable.Range(0, length).Select(i => letters[_random.Next(letters.Length)]).ToArray());
        }

        #region Sign-in and product cards

        private object Key(HashSet<string> keys)
        {
            string uuid = Guid.NewGuid().ToString();
            keys.Add(uuid);
            return new { uuid, data = RandomText(30) };
        }

        private static void SignIn(HttpListenerContext context, string body, HashSet<string> keys, HashSet<string> tokens)
        {
            JObject request = JObject.Parse(body);
            if (keys.Remove((string)request["uuid"]) && !string.IsNullOrEmpty((string)request["data"]))
            {
                string token = Guid.NewGuid().ToString("N");
                // Tokens here are kept until the process ends and never expire, unlike the True
                // API, whose tokens are valid only for a limited time.
                tokens.Add(token);
                Reply(context, 200, new { token });
                return;
            }
            Reply(context, 401, new { code = 401, error_message = "Ключ не выдан этим сервисом или подпись пуста", description = "uuid: " + request["uuid"] });
        }

        private void Cards(HttpListenerContext context, string body)
        {
            string authorization = context.Request.Headers["Authorization"] ?? "";
            if (!_markirovkaTokens.Contains(authorization.Replace("Bearer ", "")))
            {
                Reply(context, 401, new { code = 401, error_message = "Токен не действителен", description = authorization });
                return;
            }

            Reply(context, 200, JsonConvert.DeserializeObject<List<string>>(body).Select(cis =>
            {
                Order order;
                if (!_codes.TryGetValue(cis, out order))
                {
                    return (object)new { cisInfo = new { requestedCis = cis }, errorMessageN = "Код маркировки не найден", errorCodeN = 404 };
                }
                return new { cisInfo = new { requestedCis = cis, cis, gtin = order.Gtin, productGroup = order.ProductGroup, status = "EMITTED" } };
            }));
        }

        #endregion

        #region OMS

        private void Oms(HttpListenerContext context, string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            string productGroup = parts[0];
            string method = parts.Length > 1 ? parts[1] : "";
            var query = context.Request.QueryString;

            List<string> errors = new List<string>();
            if (!_ismpTokens.Contains(context.Request.Headers["clientToken"] ?? ""))
            {
                errors.Add("Токен клиента не действителен");
            }
            Order order = _oms.Orders.FirstOrDefault(o => o.OrderId == query["orderId"] && o.Gtin == query["gtin"] && o.ProductGroup == productGroup);
            if (order == null && (method == "buffer/status" || method == "codes"))
            {
                errors.Add(string.Format("Заказ {0} с GTIN {1} не найден", query["orderId"], query["gtin"]));
            }

            // a block after the last one the client received is sent again; otherwise a new block leaves the buffer
            int next = order == null ? 0 : order.Blocks.FindIndex(b => b.BlockId == query["lastBlockId"]) + 1;
            bool newBlock = order != null && (query["lastBlockId"] == null || next >= order.Blocks.Count);
            int quantity = method == "codes" ? int.Parse(query["quantity"]) : 0;
            if (newBlock && quantity > order.Left)
            {
                errors.Add(string.Format("Запрошено кодов: {0}, в буфере осталось: {1}", quantity, order.Left));
            }

            if (errors.Count > 0)
            {
                Reply(context, 400, new { globalErrors = errors, success = false });
            }
            else if (method == "ping")
            {
                Reply(context, 200, new { omsId = _oms.OmsId });
            }
            else if (method == "orders")
            {
                Reply(context, 200, new
                {
                    omsId = _oms.OmsId,
                    orderInfos = _oms.Orders.Where(o => o.ProductGroup == productGroup).Select(o => new
                    {
                        orderId = o.OrderId,
                        orderStatus = "ACCEPTED",
                        createdTimestamp = o.CreatedTimestamp,
                        totalQuantity = o.TotalQuantity,
                        productGroupType = o.ProductGroup,
                        buffers = new[] { new { gtin = o.Gtin, orderId = o.OrderId, omsId = _oms.OmsId } }
                    })
                });
            }
            else if (method == "buffer/status")
            {
                Reply(context, 200, new
                {
                    bufferStatus = order.Left > 0 ? "ACTIVE" : "EXHAUSTED",
                    availableCodes = order.Left,
                    leftInBuffer = order.Left,
                    poolsExhausted = order.Left == 0,
                    totalCodes = order.TotalQuantity,
                    totalPassed = order.TotalQuantity - order.Left,
                    orderId = order.OrderId,
                    gtin = order.Gtin,
                    omsId = _oms.OmsId
                });
            }
            else if (method == "codes")
            {
                if (newBlock)
                {
                    Block block = new Block
                    {
                        BlockId = Guid.NewGuid().ToString(),
                        Codes = Enumerable.Range(0, quantity).Select(i => "01" + order.Gtin + "21" + RandomText(13)).ToList()
                    };
                    order.Blocks.Add(block);
                    block.Codes.ForEach(code => _codes[code] = order);
                }
                Block sent = order.Blocks[newBlock ? order.Blocks.Count - 1 : next];
                Reply(context, 200, new { omsId = _oms.OmsId, codes = sent.Codes, blockId = sent.BlockId });
            }
            else
            {
                Reply(context, 404, new { globalErrors = new[] { "Метод не найден: " + method }, success = false });
            }
        }

        #endregion
    }
}
