/*
 * Pairs a key string with an IV string.
 */
namespace MelriZo.Models.Dtos
{
    public class UserKey
    {
        public string Key { get; set; }
        public string IV { get; set; }
    }
}
