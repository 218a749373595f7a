using selmeRex.Core.Services;

namespace selmeRex.Core.Models
{
    /// <summary>
    /// Модель истории оплат.
    /// </summary>
    public class PayHistoryModel
    {
        private readonly PeriodService periodService = new PeriodService();

        /// <summary>
        /// Период.
        /// </summary>
        public string Period { get; }

        /// <summary>
        /// Лицевой счет.
        /// </summary>
        public string Flsk { get; }

        /// <summary>
        /// Сумма оплаты.
        /// </summary>
        public double Summ { get; }

        /// <summary>
        /// Пеня.
        /// </summary>
        public double Fine { get; }

        /// <summary>
        /// Номер (индетификатор) оплаты.
        /// </summary>
        public string PayId { get; }

        /// <summary>
        /// Дата (в string).
        /// </summary>
        public string DateString { get; }

        /// <summary>
        /// Дата (как объект DateTime).
        /// </summary>
        public DateTime DateDefault => DateTime.ParseExact(DateString, "yyyyMMddHHmmss", null);

        /// <summary>
        /// Документ.
        /// </summary>
        public int DocId { get; }

        /// <summary>
        /// Организация.
        /// </summary>
        public string Org { get; }

        /// <summary>
        /// Название организации.
        /// </summary>
        public string Serv { get; }
        public PayHistoryModel(string flsk, double summ, double fine, string pay_id, string date, int doc_id, string period, string org, string serv)
        {
            Flsk = flsk;
            Summ = summ;
            Fine = fine;
            PayId = pay_id;
            DateString = date;
            DocId = doc_id;
            Period = periodService.Convert(period);
            Org = org;
            Serv = serv;
        }

        /// <summary>
        /// Заголовок для окна истории оплат.
        /// </summary>
        public string Header
        {
            get => $"Дата: {DateString}\nНомер платежа: {PayId}\nМесто платежа: {Org}";
        }
    }
}
