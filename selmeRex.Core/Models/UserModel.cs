using Newtonsoft.Json;

namespace selmeRex.Core.Models
{
    /// <summary>
    /// Модель данных пользователя.
    /// </summary>
    public class UserModel
    {
        /// <summary>
        /// Метод.
        /// </summary>
        [JsonProperty("t")]
        public string Method { get; set; }

        /// <summary>
        /// Информация пользозавателя.
        /// </summary>
        [JsonProperty("v")]
        public string UserInfo { get; set; }

        /// <summary>
        /// Токен пользователя.
        /// </summary>
        [JsonProperty("k")]
        public string Token { get; set; }

        /// <summary>
        /// Тип информации пользователя (в значении auth - телефон, inf - данные пользователя).
        /// </summary>
        [JsonProperty("p")]
        public string UserInfoType { get; set; }
    }
}
