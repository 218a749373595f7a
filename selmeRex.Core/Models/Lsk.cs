namespace selmeRex.Core.Models
{
    /// <summary>
    /// Модель лицевого счета. 
    /// </summary>
    public class Lsk
    {
        /// <summary>
        /// Тип иллюстрации (время года и суток).
        /// </summary>
        public IllustrationConditionType Type { get; init; }

        /// <summary>
        /// Заголовок.
        /// </summary>
        public string Title { get; init; }

        /// <summary>
        /// Адрес.
        /// </summary>
        public string Address { get; init; }

        /// <summary>
        /// Индетификатор адреса в Api.
        /// </summary>
        public string AddressId { get; init; }

        /// <summary>
        /// Лицевой счет.
        /// </summary>
        public string Flsk { get; init; }

        /// <summary>
        /// Лицевой счет с указанием адреса.
        /// </summary>
        public string AddressLsk { get; init; }
        
        /// <summary>
        /// Управляющая компания.
        /// </summary>
        public string UkName { get; init; }
    }
}
