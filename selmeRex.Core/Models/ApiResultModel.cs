using Newtonsoft.Json;

namespace selmeRex.Core.Models
{
    /// <summary>
    /// Модель обработки результата ApiResult.
    /// </summary>
    public class ApiResultModel
    {
        /// <summary>
        /// Код ошибки.
        /// </summary>
        [JsonProperty("error_code")]
        public string error_code { get; set; }

        /// <summary>
        /// Сообщение об ошибке.
        /// </summary>
        [JsonProperty("error_msg")]
        public string error_msg { get; set; }
    }
}
