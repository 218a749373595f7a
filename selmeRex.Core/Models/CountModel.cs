namespace selmeRex.Core.Models
{
    /// <summary>
    /// Модель потребления.
    /// </summary>
    public class CountModel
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
        /// Тариф (цена).
        /// </summary>
        public double Price { get; }

        /// <summary>
        /// Единица измерения.
        /// </summary>
        public string Unit { get; }

        /// <summary>
        /// Значение суммы.
        /// </summary>
        public double Summ { get; }

        /// <summary>
        /// Объем потребления.
        /// </summary>
        public double Volume { get; }

        /// <summary>
        /// Строка потребления с единицей измерения.
        /// </summary>
        public string Consumption
        {
            get
            {
                return $"{Volume.ToString()} {Unit}";
            }
        }

        public CountModel(string period, string servname, double price, string unit, double summ, double volume)
        {
            Period = period;
            Serv = servname;
            Price = price;
            Unit = unit;
            Summ = summ;
            Volume = volume;
        }
    }
}
