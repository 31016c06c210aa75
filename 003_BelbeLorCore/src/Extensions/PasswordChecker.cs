using System.Linq;

namespace BelbeLor.Core.Extensions
{
    public static class PasswordChecker
    {
        /// <summary>
        /// Rates a passcode by its length and by how many kinds of characters it mixes (lower case,
        /// upper case, digits, others). Fewer than 4 characters is always VeryWeak.
        /// </summary>
        public static PasswordStrength GetPasswordStrength(this string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return PasswordStrength.Blank;
            }

            if (password.Length < 4)
            {
                return PasswordStrength.VeryWeak;
            }

            var kinds = (password.Any(char.IsLower) ? 1 : 0)
                + (password.Any(char.IsUpper) ? 1 : 0)
                + (password.Any(char.IsDigit) ? 1 : 0)
                + (password.Any(c => !char.IsLetterOrDigit(c)) ? 1 : 0);
            var score = kinds - 1 + (password.Length >= 8 ? 1 : 0) + (password.Length >= 12 ? 1 : 0);

            return score <= 1 ? PasswordStrength.VeryWeak : (PasswordStrength)score;
        }
    }
}
