using selmeRex.Core.Services;

namespace selmeRex.Core.Models
{
    /// <summary>
    /// Модель задолженности.
    /// </summary>
    public class DebtModel
    {
        /// <summary>
        /// Период.
        /// </summary>
        public string Period { get; }

        /// <summary>
        /// Услуга.
        /// </summary>
        public string Serv { get; }

        /// <summary>
        /// Название услуги.
        /// </summary>
        public string ServName { get; }

        /// <summary>
        /// Значение задолженности.
        /// </summary>
        public double Summ { get; }

        /// <summary>
        /// Пени.
        /// </summary>
        public double Fine { get; }

        /// <summary>
        /// Итоговое значение.
        /// </summary>
        public double Sum => Summ + Fine;

        public DebtModel(string period, string serv, string serv_name, double summ, double fine)
        {
            Period = period;
            Serv = serv;
            ServName = serv_name;
            Summ = summ;
            Fine = fine;
        }
    }
}
