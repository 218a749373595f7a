namespace selmeRex.Core.Models
{
    /// <summary>
    /// Модель привязанного к пользователю адреса (лицевого счета).
    /// </summary>
    public class AccountAddressModel
    {
        /// <summary>
        /// Город.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Адрес.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Индетификатор адреса (квартиры) в Api.
        /// </summary>
        public string V { get; set; }

        /// <summary>
        /// Лицевой счет.
        /// </summary>
        public string Flsk { get; set; }

        /// <summary>
        /// Управляющая компания.
        /// </summary>
        public string UkName { get; set; }

        /// <summary>
        /// Имя пользователя.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Email пользователя.
        /// </summary>
        public string UserEmail { get; set; }
    }
}
