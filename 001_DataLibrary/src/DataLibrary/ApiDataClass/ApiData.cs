namespace DataLibrary
{
    //Разные api клаассы для приема/отправки данных

    public class ApiDataGetCI
    {
        /// <summary>
        /// Количество CI кодов
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// Если буфер не пустой можно получить следующую порцию с конкретного блока.
        /// </summary>
        public string LastBlockId { get; set; }
        /// <summary>
        /// ID блока, с которого пытаемся отобрать данные. Если пуст, то следующий буфер, которого нет.
        /// </summary>
        public string BlovkId { get; set; }
    }

    /// <summary>
    /// Класс для результата из окна DialogFormGetCI, после него вызывается API
    /// </summary>
    public class DataFormGetCI
    {
        /// <summary>
        /// Просто имя файла для записи кодов.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Количество CI кодов
        /// </summary>
        public int Quantity { get; set; } = 1;
        /// <summary>
        /// Пришло в конце каждого запроса
        /// </summary>
        public string CurrentBlockId { get; set; }

        /// <summary>
        /// Идет после запроса
        /// </summary>
        public string LastBlockId { get; set; }

        /// <summary>
        /// Буфер с очередной информацией для клиента на вывод.
        /// </summary>
        public int AvailableQuantity { get; set; }
    }
}
