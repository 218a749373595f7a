namespace selmeRex.Core.Models
{
    /// <summary>
    /// Модель задолженности для оплаты.
    /// </summary>
    public class PayDebtModel
    {
        /// <summary>
        /// Лицевой счет.
        /// </summary>
        public string Flsk { get; }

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
        /// Организация.
        /// </summary>
        public string Org { get; }

        /// <summary>
        /// Название организации.
        /// </summary>
        public string OrgName { get; }

        /// <summary>
        /// Договор.
        /// </summary>
        public string Dogovor { get; }

        /// <summary>
        /// Управляющая компания.
        /// </summary>
        public string UkName { get; }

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

        public PayDebtModel(
            string flsk,
            string period,
            string serv,
            string serv_name,
            string org,
            string org_name,
            string dogovor,
            string uk_name,
            double summ,
            double fine,
            string email)
        {
            Flsk = flsk;
            Period = period;
            Serv = serv;
            ServName = serv_name;
            Org = org;
            OrgName = org_name;
            Dogovor = dogovor;
            UkName = uk_name;
            Summ = summ;
            Fine = fine;
            Email = email;
        }

        /// <summary>
        /// Почта.
        /// </summary>
        public string Email { get; }
    }
}
