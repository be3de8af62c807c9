using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Media;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace dxfQR.Codes
{
    /// <summary>
    /// Makes the QR code of a QR_Config and writes it as an image file and as a DXF drawing.
    /// </summary>
    public static class Generator
    {
        /// <summary>
        /// Raised with (max, value, false) as the work goes on, then once with (max, max, true).
        /// Handlers stay subscribed from one run to the next.
        /// </summary>
        public static event Action<int, int, bool> OnProgress;

        /// <summary>
        /// The Maximum of the progress bar in ProgressWindow.xaml.
        /// </summary>
        private const int progress_max = 100;

        private static volatile bool is_cancel = false;

        /// <summary>
        /// Asks a running CreateQR to stop at its next step.
        /// </summary>
        public static void Cancel()
        {
            is_cancel = true;
        }

        /// <summary>
        /// The text is encoded as UTF-8 so that non-ASCII text comes back whole. A width of 0 gives
        /// the smallest symbol, one pixel a module.
        /// </summary>
        private static QrCodeEncodingOptions Options(QR_Config qr_config, int width)
        {
            return new QrCodeEncodingOptions()
            {
                QrVersion = qr_config.version,
                ErrorCorrection = qr_config.error_correction_level,
                CharacterSet = "UTF-8",
                Width = width,
                Height = width,
            };
        }

        /// <summary>
        /// Writes each output that is not null and returns once all are written. ZXing's errors,
        /// such as an empty text or one too long for the version, are thrown to the caller.
        /// After Cancel it returns without the finishing progress call and writes no DXF file.
        /// </summary>
        public static void CreateQR(QR_Config qr_config, Outputs_Image outputs_image, Outputs_DXF outputs_dxf)
        {
            is_cancel = false;

            // The symbol's modules alone, without the quiet zone: one matrix cell a module.
            QrCodeEncodingOptions modules_options = Options(qr_config, 0);
            modules_options.Margin = 0;
            BitMatrix modules = new BarcodeWriterGeneric() { Format = BarcodeFormat.QR_CODE, Options = modules_options }.Encode(qr_config.text);

            // One step for the image, and one for each row of modules in the DXF.
            int steps = (outputs_image != null ? 1 : 0) + (outputs_dxf != null ? modules.Height : 0);
            int step = 0;
            Func<bool> progress = () =>
            {
                OnProgress?.Invoke(progress_max, ++step * progress_max / steps, false);
                return !is_cancel;
            };

            if (outputs_image != null)
            {
                BarcodeWriter writer = new BarcodeWriter() { Format = BarcodeFormat.QR_CODE, Options = Options(qr_config, outputs_image.width) };
                using (Bitmap bitmap = writer.Write(qr_config.text))
                {
                    bitmap.Save(outputs_image.file, ImageFormatOf(outputs_image.file));
                }
                if (!progress()) { return; }
            }

            if (outputs_dxf != null)
            {
                // The drawing is built in memory, so a cancelled run leaves no half-written file.
                StringBuilder dxf = new StringBuilder();
                Append(dxf, 0, "SECTION", 2, "ENTITIES");
                int cells = modules.Width * outputs_dxf.units;
                double cell_size = outputs_dxf.width / cells;
                for (int row = 0; row < modules.Height; row++)
                {
                    for (int column = 0; column < modules.Width; column++)
                    {
                        if (!modules[column, row]) { continue; }
                        for (int i = 0; i < outputs_dxf.units; i++)
                        {
                            for (int j = 0; j < outputs_dxf.units; j++)
                            {
                                // y grows upward in DXF, so the top row of cells is drawn at the top.
                                double x = (column * outputs_dxf.units + j) * cell_size;
                                double y = outputs_dxf.width - (row * outputs_dxf.units + i + 1) * cell_size;
                                AppendCell(dxf, outputs_dxf.cell_type, x, y, cell_size);
                            }
                        }
                    }
                    if (!progress()) { return; }
                }
                Append(dxf, 0, "ENDSEC", 0, "EOF");
                File.WriteAllText(outputs_dxf.file, dxf.ToString(), Encoding.ASCII);
            }

            OnProgress?.Invoke(progress_max, progress_max, true);
        }

        /// <summary>
        /// The same symbol as a WPF image for the window's 150 pixel preview box.
        /// </summary>
        public static ImageSource PreviewQR(QR_Config qr_config)
        {
            return new ZXing.Presentation.BarcodeWriter() { Format = BarcodeFormat.QR_CODE, Options = Options(qr_config, 150) }.Write(qr_config.text);
        }

        /// <summary>
        /// The format the file's extension names; PNG when it names none of them.
        /// </summary>
        private static ImageFormat ImageFormatOf(string file)
        {
            switch (Path.GetExtension(file).ToLower())
            {
                case ".jpg":
                case ".jpeg": return ImageFormat.Jpeg;
                case ".gif": return ImageFormat.Gif;
                case ".bmp": return ImageFormat.Bmp;
                case ".emf": return ImageFormat.Emf;
                case ".wmf": return ImageFormat.Wmf;
                case ".tif":
                case ".tiff": return ImageFormat.Tiff;
                default: return ImageFormat.Png;
            }
        }

        /// <summary>
        /// Draws one cell whose lower left corner is (x, y) on layer 0.
        /// </summary>
        private static void AppendCell(StringBuilder dxf, Outputs_DXF.CellType cell_type, double x, double y, double size)
        {
            double cx = x + size / 2, cy = y + size / 2, radius = size / 2;
            switch (cell_type)
            {
                case Outputs_DXF.CellType.solid:
                    // A SOLID fills its corners in the order 1, 2, 4, 3.
                    Append(dxf, 0, "SOLID", 8, 0, 10, x, 20, y, 30, 0, 11, x + size, 21, y, 31, 0, 12, x, 22, y + size, 32, 0, 13, x + size, 23, y + size, 33, 0);
                    break;
                case Outputs_DXF.CellType.solid_circle:
                    // A closed polyline of two half circles (bulge 1) of radius / 2, as wide as the
                    // radius, fills the whole disc, the way a donut is drawn.
                    Append(dxf, 0, "POLYLINE", 8, 0, 66, 1, 10, 0, 20, 0, 30, 0, 70, 1, 40, radius, 41, radius);
                    Append(dxf, 0, "VERTEX", 8, 0, 10, cx - radius / 2, 20, cy, 30, 0, 42, 1);
                    Append(dxf, 0, "VERTEX", 8, 0, 10, cx + radius / 2, 20, cy, 30, 0, 42, 1);
                    Append(dxf, 0, "SEQEND", 8, 0);
                    break;
                case Outputs_DXF.CellType.circle:
                    Append(dxf, 0, "CIRCLE", 8, 0, 10, cx, 20, cy, 30, 0, 40, radius);
                    break;
                case Outputs_DXF.CellType.point:
                    Append(dxf, 0, "POINT", 8, 0, 10, cx, 20, cy, 30, 0);
                    break;
            }
        }

        /// <summary>
        /// Appends group codes and values, one a line, numbers in the invariant culture.
        /// </summary>
        private static void Append(StringBuilder dxf, params object[] codes_and_values)
        {
            foreach (object item in codes_and_values)
            {
                dxf.Append(Convert.ToString(item, CultureInfo.InvariantCulture)).Append("\r\n");
            }
        }
    }
}
