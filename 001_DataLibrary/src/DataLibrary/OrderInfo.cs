using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DataLibrary
{
    /// <summary>
    /// Класс описывающий заявку на эмиссию кодов маркировки.
    /// </summary>
    public class OrderInfo
    {
        /// <summary>
        /// Идентификатор заказа.
        /// </summary>
        [JsonProperty("orderId")]
        public string OrderId { get; set; }

        /// <summary>
        /// Статус заказа. ACCEPTED - заявка на эмиссию одобрена. 
        /// </summary>
        [JsonProperty("orderStatus")]
        public string OrderStatus { get; set; }

        /// <summary>
        /// Время создания заказа.
        /// </summary>
        [JsonProperty("createdTimestamp")]
        public long CreatedTimestamp { get; set; }

        /// <summary>
        /// Количество заявленных кодов маркировки.
        /// </summary>
        [JsonProperty("totalQuantity")]
        public int TotalQuantity { get; set; }

        [JsonProperty("productGroupType")]
        public string ProductGroupType { get; set; }
        [JsonProperty("signed")]
        public bool Signed { get; set; }
        [JsonProperty("numOfProducts")]
        public int NumOfProducts { get; set; }

        /// <summary>
        /// Буфера.
        /// </summary>
        [JsonProperty("buffers")]
        public List<Buffer> Buffers { get; set; }
    }

    /// <summary>
    /// One buffer in an order: a GTIN, the order it belongs to, and its omsId. GTIN and orderId are
    /// what GetBufferStatusFromOrder needs.
    /// </summary>
    public class Buffer
    {
        /// <summary>
        /// GTIN товара.
        /// </summary>
        [JsonProperty("gtin")]
        public string GTIN { get; set; }

        /// <summary>
        /// Идентификатор заказа.
        /// </summary>
        [JsonProperty("orderId")]
        public string OrderId { get; set; }

        [JsonProperty("omsId")]
        public string OmsId { get; set; }
    }

    /// <summary>
    /// Данные об эмиссии кодов маркировки.
    /// </summary>
    public class BufferStatusFromOrder
    {
        /// <summary>
        /// Статус буферных пулов.
        /// 
        /// </summary>
        [JsonProperty("bufferStatus")]
        public string BufferStatus { get; set; }
        /// <summary>
        /// Доступное кол-во кодов маркировки 
        /// </summary>
        [JsonProperty("availableCodes")]
        public int AvailableCodes { get; set; }
        /// <summary>
        /// Недоступное кол-во кодов маркировки.
        /// </summary>
        [JsonProperty("unavailableCodes")]
        public int UnavailableCodes { get; set; }
        /// <summary>
        /// Unlike the other counters, TotalPassed below is declared as a string.
        /// </summary>
        [JsonProperty("leftInBuffer")]
        public int LeftInBuffer { get; set; }
        [JsonProperty("poolsExhausted")]
        public bool PoolsExhausted { get; set; }
        [JsonProperty("totalCodes")]
        public int TotalCodes { get; set; }


        [JsonProperty("orderId")]
        public string OrderId { get; set; }
        [JsonProperty("gtin")]
        public string GTIN { get; set; }
        [JsonProperty("totalPassed")]
        public string TotalPassed { get; set; }

        [JsonProperty("omsId")]
        public string OmsId { get; set; }
    }

    /// <summary>
    /// Класс для финального отображения заказа на формах
    /// </summary>
    public class OrderUserData
    {
        public string OrderId { get; set; }
        public string OmsId { get; set; }
        public DateTime DateTimeOrdered { get; set; }
        public string GTIN { get; set; }
        public int TotalQuantity { get; set; }
        public string Group { get; set; }

        public string Status { get; set; }
        public int Available { get; set; }


        public OrderUserData(string orderId, string omsId, long timeOrdered, string gTIN, int totalQuantity, string group, string status, int available)
        {
            OrderId = orderId;
            OmsId = omsId;
            // The order's creation timestamp is converted here. Its unit has to match what
            // Utils.UnixTimeStampToDateTime expects.
            DateTimeOrdered = Utils.UnixTimeStampToDateTime(timeOrdered);
            GTIN = gTIN;
            TotalQuantity = totalQuantity;
            Group = group;
            Status = status;
            Available = available;
        }

        /// <summary>
        /// Builds the view from a buffer status. TotalCodes becomes TotalQuantity, BufferStatus
        /// becomes Status and AvailableCodes becomes Available. The creation time and the group are
        /// not in the buffer status, so they are passed in from the order.
        /// </summary>
        public OrderUserData(BufferStatusFromOrder bufferStatusFromOrder, long timeOrdered, string group)
            : this(bufferStatusFromOrder.OrderId, bufferStatusFromOrder.OmsId, timeOrdered, bufferStatusFromOrder.GTIN, bufferStatusFromOrder.TotalCodes, group, bufferStatusFromOrder.BufferStatus, bufferStatusFromOrder.AvailableCodes) { }
    }

    /// <summary>
    /// Класс описывающий коды маркировки.
    /// </summary>
    public class ApiCI
    {

        /// <summary>
        /// OMS ID кассы
        /// </summary>
        [JsonProperty("omsId")]
        public string OmsId { get; set; }

        /// <summary>
        /// Коды маркировки.
        /// </summary>
        [JsonProperty("codes")]
        public List<string> Codes { get; set; }
        /// <summary>
        /// Блок информации, с которой получали codes.
        /// </summary>
        [JsonProperty("blockId")]
        public string BlockId { get; set; }
    }
}
