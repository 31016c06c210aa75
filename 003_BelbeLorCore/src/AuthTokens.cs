/*
 * Holds the bearer and refresh token pair for the current user.
 */
namespace BelbeLor.Core
{
    public class AuthTokens
    {
        public string BearerToken { get; set; }
        public string RefreshToken { get; set; }

        /// <summary>
        /// Both tokens must be non-null for this to be true. Empty strings still count as values.
        /// </summary>
        public bool HaveValues => BearerToken != null && RefreshToken != null;
    }
}
