/*
 * Ranks password strength from Blank, fixed at 0, through VeryStrong at 5.
 */
namespace BelbeLor.Core.Extensions
{
    public enum PasswordStrength
    {
        Blank = 0, 
        VeryWeak,
        Weak, 
        Medium,
        Strong,
        VeryStrong
    }
}
