/*
 * Basic profile data of postal code, email, name and birthdate, all kept as plain strings,
 * including the birthdate.
 */
namespace MelriZo.Models.Dtos
{
    public class UserProfile
    {
        public string PostalCode { get; set; }
        
        public string Email { get; set; }
        
        public string Name { get; set; }
        
        public string Birthdate { get; set; }
    }
}
