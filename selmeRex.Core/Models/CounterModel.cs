using selmeRex.Core.Services;

namespace selmeRex.Core.Models
{
    /// <summary>
    /// Модель счетчика.
    /// </summary>
    public class CounterModel
    {
        /// <summary>
        /// Информация отправки.
        /// </summary>
        public string Status { get; }

        /// <summary>
        /// Услуга.
        /// </summary>
        public string Serv { get; }

        /// <summary>
        /// Номер счетчика.
        /// </summary>
        public string Counter_number { get; }

        /// <summary>
        /// Индетификатор счетчика.
        /// </summary>
        public string Counter_id { get; }

        /// <summary>
        /// Местоположение счетчика.
        /// </summary>
        public string Install_place { get; }

        /// <summary>
        /// Дата установки.
        /// </summary>
        public string Install_date { get; }

        /// <summary>
        /// Дата поверки.
        /// </summary>
        public string Check_date { get; }

        /// <summary>
        /// Модель.
        /// </summary>
        public string Model_name { get; }

        /// <summary>
        /// Производитель.
        /// </summary>
        public string Sender_name { get; }

        /// <summary>
        /// Организация.
        /// </summary>
        public string Org_name { get; }
        
        /// <summary>
        /// Период.
        /// </summary>
        public string Current_period_1 { get; }
        
        /// <summary>
        /// Объем потребления.
        /// </summary>
        public double Volume { get; }

        /// <summary>
        /// Текущее значение счетчика.
        /// </summary>
        public double Counter { get; set; }

        /// <summary>
        /// Дата последней передачи показания.
        /// </summary>
        public string Last_date { get; }

        /// <summary>
        /// Индекс типа. (1 - принимает текущие показания, 2 - принимает среднее потребление).
        /// </summary>
        public int Type { get; }

        /// <summary>
        /// Индекс типа.
        /// </summary>
        public string Sort { get; }

        /// <summary>
        /// Контрольная сумма.
        /// </summary>
        public string Crc { get; }

        /// <summary>
        /// Максимальное значение счетчика.
        /// </summary>
        public double Max_val { get; }

        /// <summary>
        /// Минимальное значение счетчика.
        /// </summary>
        public double Min_val { get; }

        public CounterModel(
            string status,
            string serv,
            string counter_number,
            string counter_id,
            string install_place,
            string install_date,
            string check_date,
            string model_name,
            string sender_name,
            string org_name,
            string current_period_1,
            double volume,
            double counter,
            string last_date,
            int type,
            string sort,
            string crc,
            double max_val,
            double min_val
            )
        {
            Status = status;
            Serv = serv;
            Counter_number = counter_number;
            Counter_id = counter_id;
            Install_place = install_place == null ? "--" : install_place;
            Install_date = install_date == null ? "--" : install_date;
            Check_date = check_date == "" ? "--" : check_date;
            Model_name = model_name == "" ? "--" : model_name;
            Sender_name = sender_name == "" ? "--" : sender_name;
            Org_name = org_name;
            Current_period_1 = current_period_1;           
            Volume = volume;
            Counter = counter;
            Last_date = last_date == "" ? "--" : last_date;
            Type = type;
            Sort = sort;
            Crc = crc;
            Max_val = max_val;
            Min_val = min_val;
        }

        /// <summary>
        /// Текущее показание счетчика.
        /// </summary>
        public double Counter_Format
        {
            get
            {
                return Counter;
            }
        }

        /// <summary>
        /// Фотография счетчика.
        /// </summary>
        public ImageSource CounterImage
        {
            get
            {
                string src = null;

                switch (Serv)
                {
                    case "Холодное водоснабжение":
                        src = "meter_coldwater.jpg";
                        break;
                    case "Горячее водоснабжение/теплоноситель":
                        src = "meter_hotwater.jpg";
                        break;
                    case "Электроснабжение":
                        src = "meter_electro.jpg";
                        break;                   
                    default:
                        break;
                }
                return src;
            }
        }
    }
}
