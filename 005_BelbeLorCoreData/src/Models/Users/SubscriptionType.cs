/*
 * Flags enum of powers of two, so plans combine bitwise; for example, InsuredPro|HeirsBasic is 36.
 */
using System;

namespace BelbeLor.Core.Data.Models.Users
{
    [Flags]
    public enum SubscriptionType
    {
        InsuredTrial = 1,
        HeirsTrial = 2,
        InsuredPro = 4,
        InsuredBasic = 8,
        HeirsPro = 16,
        HeirsBasic = 32,
        BelbeLorVip = 64
    }
}
