namespace BelbeLor.Core.Data.Models.Users
{
    public class UserBasic : ModelBase
    {
        public UserBasic() : base()
        {
        }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleInitial { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Parts are joined by single spaces; a null MiddleInitial gives "First  Last", and null
        /// names leave leading or trailing spaces.
        /// </summary>
        public string Name => FirstName + " " + MiddleInitial + " " + LastName;
    }
}
