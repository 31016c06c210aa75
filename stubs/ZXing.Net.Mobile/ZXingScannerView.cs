// Stands in for ZXing.Net.Mobile.Forms, which is not served: a scanner view on a phone without a camera or torch; it scans nothing itself and reports the results it is handed.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        private bool isTorchOn;

        public event Action<Result> OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        public bool HasTorch => false;

        public bool IsTorchOn
        {
            get => isTorchOn;
            set => isTorchOn = value && HasTorch;
        }

        public bool IsAnalyzing { get; set; } = true;

        public bool IsScanning { get; set; }

        /// <summary>
        /// Reports a code seen by the camera: only while scanning and analysing, and only when its
        /// format is one of the options' possible formats (any format when none are named).
        /// </summary>
        public void RaiseScanResult(Result result)
        {
            var formats = Options.PossibleFormats;
            if (IsScanning && IsAnalyzing && (formats == null || formats.Count == 0 || formats.Contains(result.BarcodeFormat)))
            {
                OnScanResult?.Invoke(result);
            }
        }
    }

    public class ZXingDefaultOverlay : View
    {
        public event EventHandler FlashButtonClicked;

        public string TopText { get; set; }

        public string BottomText { get; set; }

        public bool ShowFlashButton { get; set; }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; }
    }
}
