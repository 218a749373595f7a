namespace selmeRex.Core.Models
{
    /// <summary>
    /// Модель результата создания заказа банковской картой.
    /// </summary>
    public class VpayModel
    {
        public VpayModel(string percents, string nds, string summ, string text)
        {
            Percents = percents;
            Nds = nds;
            Summ = summ;
            Text = text;
        }

        /// <summary>
        /// Процент комиссии.
        /// </summary>
        public string Percents { get; }

        /// <summary>
        /// НДС.
        /// </summary>
        public string Nds { get; }

        /// <summary>
        /// Итоговая сумма к выплате.
        /// </summary>
        public string Summ { get; }

        /// <summary>
        /// Текст.
        /// </summary>
        public string Text { get; }
    }
}
