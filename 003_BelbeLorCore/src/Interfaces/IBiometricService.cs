/*
 * Declares biometric authentication returning the fingerprint plugin's result, plus prompting the
 * user about biometrics.
 */
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace BelbeLor.Core.Interfaces
{
    public interface IBiometricService
    {  
        Task<FingerprintAuthenticationResult> Authenticate();
        Task AskUserToUseBiometric();  
    }
}
