/*
 * Apple receipt whose Data Base64-decodes SignedData on every read, throwing if SignedData is null
 * or not valid Base64.
 */
using System;

namespace BelbeLor.Core.Data.Models.IAP
{
    public class AppleReceipt : InAppPurchaseReceipt
    {
        public byte[] Data => Convert.FromBase64String(SignedData);

        public string SignedData { get; set; }
    }
}
