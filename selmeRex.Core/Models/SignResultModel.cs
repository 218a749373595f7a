namespace selmeRex.Core.Models
{
    /// <summary>
    /// Модель результата авторизации.
    /// </summary>
    public class SignResultModel
    {
        public SignResultModel(string code, string key)
        {
            Code = code;
            Key = key;
        }

        /// <summary>
        /// Код результата (ок[trust] или канал[не trust]).
        /// </summary>
        public string? Code { get; }

        /// <summary>
        /// Ключ Api.
        /// </summary>
        public string? Key { get; }
    }
}
