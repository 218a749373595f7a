/*
 * Stores an access token with its lifetime in seconds and works out when it will expire.
 */
using System;

namespace selmeRex.Core.Models
{
    public class AccessTokenModel
    {
        public AccessTokenModel(string token, int expiresInSeconds)
        {
            Token = token;
            ExpiresInSeconds = expiresInSeconds;

            Expires = DateTime.UtcNow.AddSeconds(ExpiresInSeconds);
        }

        public string Token { get; }

        public int ExpiresInSeconds { get; }

        public DateTime Expires { get; }

        /// <summary>
        /// The token counts as expired five minutes before the real expiry. For example, with 3600
        /// seconds the token reports expired after 55 minutes. Expires is measured from when this
        /// object was built.
        /// </summary>
        public bool Expired => (Expires - DateTime.UtcNow).TotalSeconds <= Threshold.TotalSeconds;

        private static readonly TimeSpan Threshold = new TimeSpan(0,5,0);
    }
}
