/*
 * Registration outcome: a success flag and an error message string.
 */
namespace BelbeLor.Core.Data.Models.Users
{
    public class UserRegistrationResponse
    {
        public string ErrorMessage { get; set; }

        public bool Successful { get; set; }
    }
}
