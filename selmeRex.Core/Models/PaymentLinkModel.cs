namespace selmeRex.Core.Models
{
    /// <summary>
    /// Модель получения QR-кода.
    /// </summary>
    public class PaymentLinkModel
    {
        /// <summary>
        /// Ссылка (PNG-изображение в base64).
        /// </summary>
        public string link { get; set; }

        /// <summary>
        /// Идентификатор операции по переводу средств.
        /// </summary>
        public string payid { get; set; }
    }
}
