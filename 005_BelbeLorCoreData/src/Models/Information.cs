/*
 * Information record whose ids start with info-, holding an EncryptedJson string and a byte
 * CategoryId limited to 0–255.
 */
namespace BelbeLor.Core.Data.Models
{
    public class Information : ModelBase
    {
        public Information() : base("info-")
        {
        }

        public string EncryptedJson { get; set; }

        public byte CategoryId { get; set; }
    }
}
