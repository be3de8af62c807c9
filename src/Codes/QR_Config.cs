using ZXing.QrCode.Internal;

namespace dxfQR.Codes
{
    /// <summary>
    /// What the QR code holds and how it is encoded. error_correction_level stays null until set.
    /// </summary>
    public class QR_Config
    {
        public int version;
        public ErrorCorrectionLevel error_correction_level;
        public string text;
    }
}
