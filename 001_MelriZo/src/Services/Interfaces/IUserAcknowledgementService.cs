/*
 * Records acceptance of the disclaimer, privacy and terms version numbers together.
 */
using System.Threading.Tasks;

namespace MelriZo.Services.Interfaces
{
    public interface IUserAcknowledgementService
    {
        Task Acknowledge(int disclaimerVersion, int privacyVersion, int termsVersion);
    }
}
