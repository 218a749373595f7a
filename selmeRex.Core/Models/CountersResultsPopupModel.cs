namespace selmeRex.Core.Models
{
    /// <summary>
    /// Модель всплывающего окна о результатах отправки счетчиков.
    /// </summary>
    public class CountersResultsPopupModel
    {

        /// <summary>
        /// Номер счетчика.
        /// </summary>
        public string CounterId { get; set; }

        /// <summary>
        /// Объем потребления.
        /// </summary>
        public string Volume { get; set; }

        /// <summary>
        /// Сообщение об ошибке.
        /// </summary>
        public string Error_Msg { get; set; }
    }
}
