using Newtonsoft.Json;

namespace selmeRex.Core.Models
{    
    public class SignInModel
    {
        /// <summary>
        /// Метод.
        /// </summary>
        [JsonProperty("t")]
        public string Method { get; set; }
        
        /// <summary>
        /// Номер телефона.
        /// </summary>
        [JsonProperty("login")]
        public string Login { get; set; }
        
        /// <summary>
        /// Пароль.
        /// </summary>
        [JsonProperty("pass")]
        public string Pass { get; set; }
    }
}
