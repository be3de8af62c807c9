using System.Collections.Generic;
using ZXing.QrCode.Internal;

namespace dxfQR.Codes
{
    /// <summary>
    /// A QR code error correction level and the share (%) of the symbol it can restore.
    /// Compared by value, so a saved level is found again in GetLevels() with IndexOf.
    /// </summary>
    public class QR_Level
    {
        public string name;
        public int correction;

        public QR_Level(string name, int correction)
        {
            this.name = name;
            this.correction = correction;
        }

        public static IEnumerable<QR_Level> GetLevels()
        {
            yield return new QR_Level("L", 7);
            yield return new QR_Level("M", 15);
            yield return new QR_Level("Q", 25);
            yield return new QR_Level("H", 30);
        }

        /// <summary>
        /// ZXing's level of the same name; null for any other name, such as the "" of a new SaveData.
        /// </summary>
        public ErrorCorrectionLevel EC_Level()
        {
            switch (name)
            {
                case "L": return ErrorCorrectionLevel.L;
                case "M": return ErrorCorrectionLevel.M;
                case "Q": return ErrorCorrectionLevel.Q;
                case "H": return ErrorCorrectionLevel.H;
                default: return null;
            }
        }

        public override string ToString()
        {
            return name + " (" + correction + " %)";
        }

        public override bool Equals(object obj)
        {
            QR_Level other = obj as QR_Level;
            return other != null && other.name == name && other.correction == correction;
        }

        public override int GetHashCode()
        {
            return correction;
        }
    }
}
