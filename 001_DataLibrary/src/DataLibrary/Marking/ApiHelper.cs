/*
 * Talks to the marking services over HTTP. GetCertData requests a key, signs its data by running
 * csptest through a batch file on temporary files, reads the signature back and hands it to
 * GetToken, which stores the token in a ConnectionData. ConnectionWithCryptoPro runs this sign-in
 * for both services after checking required settings. Ping, GetOrders, GetBufferStatusFromOrder
 * and getCIFromOrder then send the ISMP token as the clientToken header, building URLs from the
 * host (normalised by checkHost) and the TypeMarking name. The sign-in methods report failure
 * through Error strings, while the order and code queries let exceptions propagate; the temp file
 * names are fixed and shared by every call.
 */
using DataLibrary;
using log4net;
using SelleRio.UI.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace SelleRio.Common
{
    public class ApiHelper
    {
        public static ILog logger = LoggerFactory.GetLogger(nameof(ApiHelper));

        /// <summary>
        /// Адрес сервиса markirovka (True API)
        /// </summary>
        public static string MarkirovkaAddress = "https://markirovka.crpt.ru/";

        /// <summary>
        /// Адрес сервиса ИС МП
        /// </summary>
        public static string IsmpAddress = "https://ismp.crpt.ru/";

        /// <summary>
        /// One document entry of the certDoc list in a product card reply.
        /// </summary>
        public class CertDoc
        {
            /// <summary>
            /// Номер документа
            /// </summary>
            [JsonProperty("number")]
            public string number { get; set; }

            /// <summary>
            /// Тип документа
            /// </summary>
            [JsonProperty("type")]
            public string type { get; set; }

            /// <summary>
            /// Дата документа
            /// </summary>
            [JsonProperty("date")]
            public string date { get; set; }
        }

        /// <summary>
        /// Разбар ответа getProductCard
        /// </summary>
        public class CisInfo
        {
            /// <summary>
            /// Запрошенный код маркировки
            /// </summary>
            [JsonProperty("requestedCis")]
            public string requestedCis { get; set; }

            /// <summary>
            /// Код маркировки
            /// </summary>
            [JsonProperty("cis")]
            public string cis { get; set; }

            /// <summary>
            /// Global Trade Item Number (glob) — международный идентификационный код
            /// </summary>
            [JsonProperty("gtin")]
            public string gtin { get; set; }

            /// <summary>
            /// Код товарной категории
            /// </summary>
            [JsonProperty("tnVedEaesGroup")]
            public string tnVedEaesGroup { get; set; }

            /// <summary>
            /// Наименование товара
            /// </summary>
            [JsonProperty("productName")]
            public string productName { get; set; }

            /// <summary>
            /// Id группы товаров, определенной в рамках проекта "Единая классификация для целей ТО"
            /// </summary>
            [JsonProperty("productGroupId")]
            public int productGroupId { get; set; }

            /// <summary>
            /// Группа товаров, определенная в рамках проекта "Единая классификация для целей ТО"
            /// </summary>
            [JsonProperty("productGroup")]
            public string productGroup { get; set; }

            /// <summary>
            /// Бренд
            /// </summary>
            [JsonProperty("brand")]
            public string brand { get; set; }

            /// <summary>
            /// Дата производства
            /// </summary>
            [JsonProperty("producedDate")]
            public string producedDate { get; set; }

            /// <summary>
            /// 	Дата эмиссии
            /// </summary>
            [JsonProperty("emissionDate")]
            public string emissionDate { get; set; }

            /// <summary>
            /// Тип эмиссии.
            /// Возможные значения: LOCAL, REMAINS, INCORRECT_SUM, UTILISATION, EMD_RETURN, DEFECT, DEFECT_UTILISATION, CROSSBORDER, CROSSBORDER_PERSON, CONTRACT_FOR_PROCESSING
            /// </summary>
            [JsonProperty("emissionType")]
            public string emissionType { get; set; }

            /// <summary>
            /// Тип упаковки.
            /// Возможные значения: "VALUE", "BOX", "BALE", "PALLET".
            /// </summary>
            [JsonProperty("packageType")]
            public string packageType { get; set; }

            /// <summary>
            /// ИНН организации — владельца кода маркировки
            /// </summary>
            [JsonProperty("ownerInn")]
            public string ownerInn { get; set; }

            /// <summary>
            /// Наименование(ФИО) организации(ФЛ) — владельца кода маркировки(экземпляра ТП)
            /// </summary>
            [JsonProperty("ownerName")]
            public string ownerName { get; set; }

            /// <summary>
            /// Статус кода маркировки (экземпляра ТП).
            /// Возможные значения: "APPLIED", "EMD_APPLIED", "INTRODUCED", "APPLIED_NOT_PAID", "EMD_APPLIED_NOT_PAID", "EMITTED", "EXPORTED", "WRITTEN_OFF", "WAIT_PAYMENT", "RETIRED", "DISAGGREGATED"
            /// </summary>
            [JsonProperty("status")]
            public string status { get; set; }

            /// <summary>
            /// Расширенный статус кода маркировки (экземпляра ТП).
            /// * NEW — создан (нефинальный статус);
            /// * INTRODUCED — нанесенный и введенный в оборот (нефинальный статус);
            /// * APPLIED_NOT_PAID — нанесенный, но не оплаченный(финальный статус);
            /// * EMD_APPLIED_NOT_PAID — не оплаченный ЭМД, в состоянии "certificated-new"(финальный статус);
            /// * RETIRED — списанный (финальный статус).
            /// * DISAGGREGATED — выведен при            расформировании (финальный статус).
            /// </summary>
            [JsonProperty("statusEx")]
            public string statusEx { get; set; }

            /// <summary>
            /// ИНН организации, ввезенной товар в РФ
            /// </summary>
            [JsonProperty("producerInn")]
            public string producerInn { get; set; }

            /// <summary>
            /// Наименование организации(ФИО), ввезенный товар в РФ
            /// </summary>
            [JsonProperty("producerName")]
            public string producerName { get; set; }

            /// <summary>
            /// Признак наличия отзыва
            /// </summary>
            [JsonProperty("markWithdraw")]
            public bool markWithdraw { get; set; }

            /// <summary>
            /// Documents attached to the code, deserialized as CertDoc entries.
            /// </summary>
            [JsonProperty("certDoc")]
            public List<CertDoc> certDoc { get; set; }
        }

        /// <summary>
        /// Описание ответа getProductCard
        /// </summary>
        public class ProductCard
        {
            /// <summary>
            /// Разбар ответа getProductCard
            /// </summary>
            [JsonProperty("cisInfo")]
            public CisInfo cisInfo { get; set; }

            /// <summary>
            /// Увдомление об ошибке
            /// </summary>
            [JsonProperty("errorMessageN")]
            public string errorMessageN { get; set; }

            /// <summary>
            /// Код ошибки
            /// </summary>
            [JsonProperty("errorCodeN")]
            public int errorCodeN { get; set; }
        }

        /// <summary>
        /// Only omsId is read from the ping reply; Ping compares it with the requested id.
        /// </summary>
        public class SimpleAnswer
        {
            [JsonProperty("omsId")]
            public string OmsId { get; set; }
        }

        #region TrueAPI
        public class TrueAPI_TokenResponse
        {
            [JsonProperty("uuid")]
            public string uuid { get; set; }
            [JsonProperty("data")]
            public string data { get; set; }
            [JsonProperty("error")]
            public string error { get; set; }
        }
        public class TrueAPI_TokenAnswer
        {
            [JsonProperty("token")]
            public string token { get; set; }
            [JsonProperty("error")]
            public string error { get; set; }
        }
        #endregion
        #region ticket markirovka
        /// <summary>
        /// Reply of the key request: GetCertData copies uuid and data (the string to be signed)
        /// into ConnectionData, and a non-null error stops the sign-in.
        /// </summary>
        public class KeyAnswer
        {
            [JsonProperty("uuid")]
            public string uuid { get; set; }
            [JsonProperty("data")]
            public string data { get; set; }
            [JsonProperty("error")]
            public string error { get; set; }
        }
        #endregion

        /// <summary>
        /// Body posted by GetToken: the signed data together with the uuid from the key request.
        /// </summary>
        public class TokenResponse
        {
            [JsonProperty("uuid")]
            public string uuid { get; set; }
            [JsonProperty("data")]
            public string data { get; set; }
        }
        /// <summary>
        /// Sign-in reply; GetToken treats a null token as failure even when parsing succeeds.
        /// </summary>
        public class TokenAnswer
        {
            [JsonProperty("token")]
            public string token { get; set; }
            [JsonProperty("error")]
            public string error { get; set; }
        }

        /// <summary>
        /// Body of a failing sign-in reply; GetToken shows only error_message to the user.
        /// </summary>
        public class ErrorAnswer
        {
            [JsonProperty("code")]
            public int code { get; set; }
            [JsonProperty("error_message")]
            public string error_message { get; set; }
            [JsonProperty("description")]
            public string description { get; set; }
        }

        public class OrdersAnswer
        {
            [JsonProperty("omsId")]
            public string OmsId { get; set; }

            [JsonProperty("orderInfos")]
            public List<OrderInfo> OrderInfos { get; set; }
        }


        /// <summary>
        /// Posts the code list as a JSON array to the cises info endpoint with the stored bearer
        /// token and returns only the first card of the reply. It never throws: a failed parse puts
        /// the raw body into errorMessageN and a transport failure puts the exception message
        /// there, so callers test errorMessageN. An empty array reply also ends in the parse
        /// branch, because taking element 0 of an empty list throws.
        /// </summary>
        public static ProductCard GetProductCard(List<string> cis, ConnectionData markirovka)
        {
            ProductCard productCard = new ProductCard();
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(MarkirovkaAddress + "api/v3/true-api/cises/info");
                request.ContentType = "application/json";
                request.Method = "POST";
                request.KeepAlive = false;
                request.Headers.Add("Authorization", "Bearer " + markirovka.Token);

                using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    string Data = JsonConvert.SerializeObject(cis);
                    streamWriter.Write(Data);
                }

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
                {
                    string data = streamReader.ReadToEnd();
                    try
                    {
                        productCard = JsonConvert.DeserializeObject<List<ProductCard>>(data)[0];
                    }
                    catch (Exception e)
                    {
                        logger.Error("GetProductCard.DeserializeObject: ", e);
                        productCard.errorMessageN = data;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("GetProductCard: " + e.Message, e);
                productCard.errorMessageN = e.Message;
            }
            return productCard;
        }



        /// <summary>
        /// Sends a GET (the default method) with the given headers. GetResponse throws WebException
        /// for error statuses, so the StatusCode checks in callers only see replies that did not
        /// raise.
        /// </summary>
        static HttpWebResponse Query(string path, WebHeaderCollection collection)
        {
            HttpWebRequest request = WebRequest.Create(path) as HttpWebRequest;
            request.Headers.Add(collection);
            request.KeepAlive = false;
            return request.GetResponse() as HttpWebResponse;
        }

        public enum API
        {
            markirovka,
            ismp
        }

        /// <summary>
        /// Runs the full sign-in for one service: key request, signing with csptest, reading
        /// tempOut.txt, then GetToken. The same model is filled at every step and returned; a
        /// non-null Error after any step ends the sequence, so callers must test Error before using
        /// Token.
        /// </summary>
        public static ConnectionData GetCertData(API serv, ConnectionData model, string csptestPath, string certificate, string ConnectionID, bool curUser)
        {
            try
            {
                WebHeaderCollection collection = new WebHeaderCollection();
                // If serv matches neither branch the url stays empty, WebRequest.Create throws,
                // and the outer catch turns that into Error.
                string url = "";
                if (serv == API.ismp)
                {
                    url = IsmpAddress + "api/v3/auth/cert/key";
                }
                else if (serv == API.markirovka)
                {
                    url = MarkirovkaAddress + "api/v3/true-api/auth/key";
                }

                HttpWebResponse responce = Query(url, collection);
                string msg = new StreamReader(responce.GetResponseStream()).ReadToEnd();

                KeyAnswer keyAnswer = JsonConvert.DeserializeObject<KeyAnswer>(msg);
                model.Data = keyAnswer.data;
                model.UUID = keyAnswer.uuid;
                // Error is overwritten here, so an Error left on the model by an earlier sign-in
                // is cleared when the reply carries none.
                model.Error = keyAnswer.error;

                if (model.Error != null)
                {
                    logger.Error("GetCertData.Request: " + model.Error);
                }

                // A reply that is not 200 replaces Error with the raw body.
                if (responce.StatusCode != HttpStatusCode.OK)
                {
                    model.Error = msg;
                    logger.Error("GetCertData.Request: " + model.Error);
                }
                responce.Close();
                if (model.Error != null)
                {
                    return model;
                }

                // The signer returns null when the batch ran; whether csptest actually signed is
                // only seen below, by whether the output file exists.
                model.Error = csptestDataSigning(csptestPath, model.Data, certificate, curUser);
                if (model.Error != null)
                {
                    logger.Error("GetCertData.csptestDataSigning: " + model.Error);
                    return model;
                }

                // csptestDataSigning deletes tempOut.txt before signing, so a failed run shows up
                // here as a missing file rather than an old signature.
                try
                {
                    StreamReader sr = File.OpenText(Path.GetTempPath() + "\\tempOut.txt");
                    // Line breaks are removed so the base64 signature becomes a single string for
                    // the JSON body.
                    model.CryptoData = sr.ReadToEnd().Replace(Environment.NewLine, "");
                    sr.Close();
                }
                catch (Exception e)
                {
                    model.Error = "Крипто Про не создал файл с подписью!";
                    logger.Error("GetCertData: " + model.Error + " " + e.Message, e);
                }

                // GetToken is called only when a signature was read.
                if (model.CryptoData != null)
                {
                    model = GetToken(serv, model, ConnectionID);
                }
            }
            catch (Exception e)
            {
                logger.Error("GetCertData: " + e.Message);
                model.Error = e.Message;
            }
            return model;
        }

        /// <summary>
        /// Posts the uuid and signed data to the sign-in endpoint and stores the returned token in
        /// model.Token. For ismp the connection id is part of the path; for markirovka it is not
        /// used. A failing status is read from the WebException body and parsed as ErrorAnswer to
        /// build a readable Error; other failures store the exception message.
        /// </summary>
        public static ConnectionData GetToken(API serv, ConnectionData model, string ConnectionID)
        {
            try
            {
                string url = "";
                if (serv == API.ismp)
                {
                    url = IsmpAddress + "api/v3/auth/cert/" + ConnectionID;
                }
                else if (serv == API.markirovka)
                {
                    url = MarkirovkaAddress + "api/v3/true-api/auth/simpleSignIn";
                }
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = "application/json;charset=UTF-8";
                request.Method = "POST";
                request.KeepAlive = false;


                using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    TokenResponse data = new TokenResponse()
                    {
                        data = model.CryptoData,
                        uuid = model.UUID
                    };

                    string jsonData = JsonConvert.SerializeObject(data);
                    streamWriter.Write(jsonData);
                }
                try
                {
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        string data = streamReader.ReadToEnd();
                        try
                        {
                            TokenAnswer a = JsonConvert.DeserializeObject<TokenAnswer>(data);
                            model.Token = a.token;
                        }
                        catch (Exception)
                        {
                            logger.Error("GetToken.answer: \n" + data);
                            model.Error = data;
                        }
                        // A reply that parses but has no token is still a failure; Error then
                        // holds the raw body.
                        if (model.Token == null)
                        {
                            model.Error = data;
                        }
                    }
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    using (var stream = ex.Response)
                    {
                        using (var reader = new StreamReader(stream.GetResponseStream()))
                        {
                            string data = reader.ReadToEnd();
                            try
                            {
                                var a = JsonConvert.DeserializeObject<ErrorAnswer>(data);
                                model.Error = $"Сервер возвратил ошибку: {a.error_message}";
                            }
                            catch (Exception)
                            {
                                model.Error = data;
                            }
                        }
                    }
                    logger.Error("GetToken " + serv + ": " + model.Error);
                }
            }
            catch (Exception e)
            {
                logger.Error("GetToken " + serv + ": " + e.Message, e);
                model.Error = e.Message;
            }
            return model;
        }

        /// <summary>
        /// Writes the data to tempIn.txt in the temp folder, replacing any earlier content, and
        /// returns that path even when writing failed; the failure is only logged.
        /// </summary>
        public static string CreateTempFile(string data)
        {
            string fileName = Path.GetTempPath() + "tempIn.txt";
            try
            {
                using (StreamWriter sw = new StreamWriter(new FileStream(fileName, FileMode.Create)))
                {
                    sw.Write(data);
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                logger.Error("CreateTempFile: " + ex.Message, ex);
            }
            return fileName;
        }

        /// <summary>
        /// Returns the full path of csptest.exe under the given folder, or under the default
        /// install folder when path is null, trying the same path with "Program Files (x86)" when
        /// the first is missing; returns null if neither exists. Example: null gives the default
        /// folder plus "\csptest.exe", checked first as is and then with the x86 folder name.
        /// </summary>
        public static string DefaultCryptoProFolder(string path = null)
        {
            string res = path;
            if (res == null)
            {
                res = "C:\\Program Files\\Crypto Pro\\CSP"; //hardcode
            }
            res += "\\csptest.exe";
            if (!File.Exists(res))
            {
                // The replacement changes only paths containing "Program Files"; any other folder
                // is checked twice unchanged and then yields null.
                if (File.Exists(res.Replace("Program Files", "Program Files (x86)")))
                {
                    res = res.Replace("Program Files", "Program Files (x86)");
                }
                else
                {
                    return null;
                }
            }
            return res;
        }

        /// <summary>
        /// Подпись с помощью СKPT.
        /// </summary>
        /// <param name="programPath">Путь к csptest.exe.</param>
        /// <param name="data">Данные для подписи.</param>
        /// <param name="Certificate">Сертификат для подписи.</param>
        /// <param name="curUser">Хранилище текущего пользователя.</param>
        /// <returns>Текст ошибки или null.</returns>

        public static string csptestDataSigning(string programPath, string data, string Certificate, bool curUser)
        {
            // Removing the previous output first means GetCertData cannot read a signature left
            // from an earlier run.
            try
            {
                File.Delete(Path.GetTempPath() + "tempOut.txt");

                // The store flag is written as -my when curUser is true and as -MY otherwise.
                string choice = "my";
                if (!curUser)
                {
                    choice = "MY";
                }

                // Builds a batch script: chcp 65001 switches the console code page to UTF-8, then
                // csptest signs tempIn.txt (written by CreateTempFile while this string is built)
                // into tempOut.txt in base64 with -add. The characters &, |, <, >, ^, % and line
                // breaks are removed from the certificate text, and double quotes are
                // backslash-escaped before it is quoted into the command.
                var cmd = "chcp 65001\n\"" + programPath + "\" -sfsign -sign " +
                          "-in \"" + CreateTempFile(data) + "\" -out " +
                          "\"" + Path.GetTempPath() + "tempOut.txt\" " + "-" + choice + " \"" + Regex.Replace(Certificate, "[&|<>^%\r\n]", "").Replace("\"", "\\\"") + "\" -base64 -add";
                string bat = Path.GetTempPath() + "cryptopro.bat";
                using (StreamWriter sw = new StreamWriter(new FileStream(bat, FileMode.Create)))
                {
                    sw.Write(cmd);
                    sw.Close();
                }

                ProcessStartInfo psi = new ProcessStartInfo()
                {
                    FileName = bat,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                // Blocks until the batch finishes; the exit code is not read, so success is judged
                // later by the presence of tempOut.txt.
                using (Process proc = Process.Start(psi))
                {
                    proc.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                logger.Error("csptestDataSigning: " + ex.Message, ex);
                return ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Установить соединение с ИС МП
        /// </summary>
        public static SettingsConnectionOMS ConnectionWithCryptoPro(SettingsConnectionOMS oms, string csptestPath)
        {
            // Checks run in this order, and the first empty field sets Error and returns without
            // contacting either service.
            if (oms.ConnectionID == null || oms.ConnectionID == "")
            {
                oms.Error = "Поле ID соединения не заполнено!";
                return oms;
            }
            if (oms.Host == null || oms.Host == "")
            {
                oms.Error = "Поле Хост не заполнено!";
                return oms;
            }
            if (oms.Certificate == null || oms.Certificate == "")
            {
                oms.Error = "Не указан сертификат для подписи!";
                return oms;
            }
            
            // Signs in to markirovka first and then ismp with the same certificate settings; each
            // result goes into its own ConnectionData, the ismp call runs even if the first
            // failed, and oms.Error is not set by either.
            oms.Markirovka = GetCertData(API.markirovka, oms.Markirovka, csptestPath, oms.CertificateThumbprint, oms.ConnectionID, oms.CertCurrentUser);
            oms.ISMP = GetCertData(API.ismp, oms.ISMP, csptestPath, oms.CertificateThumbprint, oms.ConnectionID, oms.CertCurrentUser);
            return oms;
        }

        /// <summary>
        /// Calls the ping endpoint of the product group and returns null only when the status is
        /// 200 and the echoed omsId equals the requested one; otherwise returns "Ping Error" or the
        /// exception message. The body is parsed before the status check, so a non-JSON body also
        /// ends in the catch.
        /// </summary>
        public static string Ping(string host, string omsId, string clientToken, TypeMarking typeMarking)
        {
            try
            {
                WebHeaderCollection collection = new WebHeaderCollection();
                collection.Add("clientToken", clientToken);
                HttpWebResponse response = Query(checkHost(host) + $"api/v2/{typeMarking.Name}/ping?omsId=" + omsId, collection);
                HttpStatusCode statusCode = response.StatusCode;
                string data = getBody(response);
                SimpleAnswer model = JsonConvert.DeserializeObject<SimpleAnswer>(data);
                if (statusCode != HttpStatusCode.OK)
                {
                    logger.Error("Ping Error:\n" + data);
                    return "Ping Error";
                }
                if (model.OmsId != omsId)
                {
                    logger.Error("Ping Error:\n" + data);
                    return "Ping Error";
                }
                return null;
            }
            catch (Exception e)
            {
                logger.Error("Ping: " + e.Message, e);
                return e.Message;
            }
        }

        /// <summary>
        /// Appends a trailing slash when it is missing, e.g. "host:8080" becomes "host:8080/", so
        /// API paths can be appended directly; an empty string throws because the last-character
        /// index is -1.
        /// </summary>
        public static string checkHost(string host)
        { 
            if(host[host.Length - 1].ToString() != "/")
            {
                return host + "/";
            }
            return host;
        }


        /// <summary>
        /// Запрос на получение заявок на эмиссию кодов маркировки
        /// </summary>
        /// <returns>OrderInfos - список заявок на эмиссию кодов маркировки.
        /// OmsId - взяты из запроса.</returns>
        public static OrdersAnswer GetOrders(SettingsConnectionOMS settings)
        {
            // Uses the ISMP token, so the ismp sign-in must have succeeded first.
            return GetOrders(settings.Host, settings.OMSID, settings.ISMP.Token, settings.TypeMarking);
        }

        /// <summary>
        /// Request and parse exceptions are not caught here and reach the caller.
        /// </summary>
        public static OrdersAnswer GetOrders(string host, string omsId, string clientToken, TypeMarking typeMarking)
        {
            WebHeaderCollection collection = new WebHeaderCollection();
            collection.Add("clientToken", clientToken);
            return JsonConvert.DeserializeObject<OrdersAnswer>(getBody(Query(checkHost(host) + $"api/v2/{typeMarking.Name}/orders?omsId=" + omsId, collection)));
        }


        /// <summary>
        /// Запрос на получения статуса буферных пулов заказа на эмиссию
        /// </summary>
        /// <param name="orderId">Идентификатор эмиссии</param>
        /// <param name="gtin">gtin из structr ответа запроса</param>
        /// <returns>Cтатус буферизации кодов маркировки в заявленном заказе на эмиссию. С этим статусом приходиться ждать</returns>
        public static BufferStatusFromOrder GetBufferStatusFromOrder(SettingsConnectionOMS settings, string orderId, string gtin)
        {
            return GetBufferStatusFromOrder(settings.Host, settings.OMSID, settings.ISMP.Token, settings.TypeMarking, orderId, gtin);
        }

        public static BufferStatusFromOrder GetBufferStatusFromOrder(string host, string omsId, string clientToken, TypeMarking typeMarking, string orderId, string gtin)
        {
            WebHeaderCollection collection = new WebHeaderCollection();
            collection.Add("clientToken", clientToken);
            // orderId and gtin are expected to come from an earlier orders reply.
            return JsonConvert.DeserializeObject<BufferStatusFromOrder>(getBody(Query(checkHost(host) + $"api/v2/{typeMarking.Name}/buffer/status?omsId=" + omsId + "&orderId=" + orderId + "&gtin=" + gtin, collection)));
        }


        /// <summary>
        /// Скопирует информацию из response и закрывает его
        /// </summary>
        /// <param name="response">HttpWebResponse</param>
        /// <returns>Тело ответа</returns>
        public static string getBody(HttpWebResponse response)
        {
            // Reads the whole body, closes the response and logs the body at debug level, so every
            // order and code reply is written to the log.
            string msg = new StreamReader(response.GetResponseStream()).ReadToEnd();
            response.Close();
            logger.Debug("get body: " + msg);
            return msg;
        }

        /// <summary>
        /// Получение кодов маркировки по ранее созданной эмиссии
        /// </summary>
        /// <param name="orderId">Идентификатор эмиссии</param>
        /// <param name="gtin">gtin из structr ответа запроса</param>
        /// <param name="quantity">Запрашиваемое количество</param>
        /// <returns>codes - коды маркировки.</returns>
        public static ApiCI getCIFromOrder(SettingsConnectionOMS settings, string orderId, string gtin, int quantity, string lastBlockId = null)
        {
            return getCIFromOrder(settings.Host, settings.OMSID, settings.ISMP.Token, settings.TypeMarking, orderId, gtin, quantity, lastBlockId);
        }

        //
        // Summary:
        //     Получение кодов маркировки по ранее созданной эмиссии
        //
        // Parameters:
        //   orderId:
        //     Идентификатор эмиссии
        // 
        //   gtin:
        //     gtin из structr ответа запроса
        //
        //   quantity:
        //     Запрашиваемое количество
        //
        // Returns:
        //     codes - коды маркировки.
        public static ApiCI getCIFromOrder(string host, string omsId, string clientToken, TypeMarking typeMarking, string orderId, string gtin, int quantity, string lastBlockId = null)
        {
            WebHeaderCollection collection = new WebHeaderCollection();
            collection.Add("clientToken", clientToken);
            // lastBlockId is appended only when non-null; passing the BlockId of a previous ApiCI
            // reply asks for the next portion of the same block.
            string tmpURL = $"{checkHost(host)}api/v2/{typeMarking.Name}/codes?omsId={omsId}&orderId={orderId}&gtin={gtin}&quantity={quantity}";
            if (lastBlockId != null)
                tmpURL += $"&lastBlockId={lastBlockId}";
            return JsonConvert.DeserializeObject<ApiCI>(getBody(Query(tmpURL, collection)));
        }
    }
}
