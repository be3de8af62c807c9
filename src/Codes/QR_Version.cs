using System.Collections.Generic;

namespace dxfQR.Codes
{
    /// <summary>
    /// A QR code version (1 - 40) and a tip telling the size of its symbol.
    /// Compared by value, so a saved version is found again in GetVersions() with IndexOf.
    /// </summary>
    public class QR_Version
    {
        public int version;
        public string tips;

        public QR_Version(int version, string tips)
        {
            this.version = version;
            this.tips = tips;
        }

        /// <summary>
        /// Version 1 is 21 x 21 modules, and each version adds 4 modules to each side.
        /// </summary>
        public static IEnumerable<QR_Version> GetVersions()
        {
            for (int version = 1; version <= 40; version++)
            {
                int size = 17 + version * 4;
                yield return new QR_Version(version, size + " x " + size + " modules");
            }
        }

        public override string ToString()
        {
            return version + " (" + tips + ")";
        }

        public override bool Equals(object obj)
        {
            QR_Version other = obj as QR_Version;
            return other != null && other.version == version && other.tips == tips;
        }

        public override int GetHashCode()
        {
            return version;
        }
    }
}
