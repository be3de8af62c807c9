/*
 * Tests Generator.CreateQR by reading its outputs back. The PNG is decoded with ZXing's reader.
 * The DXF is split into group code and value pairs, and its entities are checked against the
 * module matrix that ZXing's own encoder gives for the same text, version and level. Each test
 * gets its own temporary folder and a handler that records every OnProgress call, and Dispose
 * removes both. xUnit builds a new instance for each test, so the recorded list starts empty every
 * time.
 */
using dxfQR.Codes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode.Internal;

namespace dxfQR.Tests
{
    /// <summary>
    /// Generator's progress event and cancel flag are static, so its tests share one class and run
    /// one after another.
    /// </summary>
    public class GeneratorTests : IDisposable
    {
        /// <summary>
        /// A random folder name keeps tests from sharing files, and Dispose deletes the folder with
        /// all it holds.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly List<Tuple<int, int, bool>> progress = new List<Tuple<int, int, bool>>();
        /// <summary>
        /// The delegate is kept in a field so Dispose can remove this same instance; removing a new
        /// lambda would leave the handler subscribed for later tests.
        /// </summary>
        private readonly Action<int, int, bool> record;

        public GeneratorTests()
        {
            Directory.CreateDirectory(dir);
            record = (max, val, isFinish) => progress.Add(Tuple.Create(max, val, isFinish));
            Generator.OnProgress += record;
        }

        public void Dispose()
        {
            Generator.OnProgress -= record;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Version 3 is 29 x 29 modules; level M is used in every test.
        /// </summary>
        private static QR_Config Config(string text, int version = 3)
        {
            return new QR_Config() { version = version, error_correction_level = ErrorCorrectionLevel.M, text = text };
        }

        private Outputs_DXF Dxf(Outputs_DXF.CellType cell_type)
        {
            // A width of 50 with 2 units gives cells of 50 / (29 * 2), about 0.862, for version 3.
            // Each call makes a new object with the same file, so Dxf(...).file only names where
            // the output went.
            return new Outputs_DXF() { width = 50, units = 2, cell_type = cell_type, file = Path.Combine(dir, "qr.dxf") };
        }

        /// <summary>
        /// (group code, value) pairs of a DXF file.
        /// </summary>
        private static List<Tuple<int, string>> Pairs(string file)
        {
            string[] lines = File.ReadAllLines(file);
            // Lines are taken as code, value, code, value; an odd last line is dropped by the
            // integer division, and a code line that is not a number makes int.Parse throw.
            return Enumerable.Range(0, lines.Length / 2).Select(i => Tuple.Create(int.Parse(lines[2 * i].Trim()), lines[2 * i + 1].Trim())).ToList();
        }

        private static double Number(string value)
        {
            // Generator writes numbers in the invariant culture, so reading them with a
            // comma-decimal culture would misread them.
            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The symbol's modules, read by ZXing's own encoder with the same settings.
        /// </summary>
        private static ByteMatrix Modules(QR_Config qr_config)
        {
            // Without a margin hint Encoder.encode gives the bare symbol, one cell a module, as
            // Generator's margin 0 matrix does; dark cells hold 1.
            var hints = new Dictionary<EncodeHintType, object>() { { EncodeHintType.QR_VERSION, qr_config.version }, { EncodeHintType.CHARACTER_SET, "UTF-8" } };
            return Encoder.encode(qr_config.text, qr_config.error_correction_level, hints).Matrix;
        }

        [Fact]
        public void Create_writes_a_readable_image_and_a_dxf_and_finishes_once()
        {
            // Non-ASCII text checks that the UTF-8 setting lets the decoded text come back whole.
            QR_Config qr_config = Config("dxfQR テスト");
            var image = new Outputs_Image() { width = 300, file = Path.Combine(dir, "qr.png") };

            Generator.CreateQR(qr_config, image, Dxf(Outputs_DXF.CellType.solid));

            using (var bitmap = new Bitmap(image.file))
            {
                Assert.Equal(300, bitmap.Width);
                Assert.Equal(300, bitmap.Height);
                Assert.Equal(qr_config.text, new BarcodeReader().Decode(bitmap).Text);
            }
            Assert.Equal("EOF", Pairs(Dxf(Outputs_DXF.CellType.solid).file).Last().Item2);
            Assert.Equal(Tuple.Create(100, 100, true), progress.Last());
            // Exactly one call may carry true, and every value must stay within 0 to max.
            Assert.Single(progress, call => call.Item3);
            Assert.All(progress, call => Assert.InRange(call.Item2, 0, call.Item1));
        }

        [Theory]
        [InlineData("solid", "SOLID")]
        [InlineData("solid_circle", "POLYLINE")]
        [InlineData("circle", "CIRCLE")]
        [InlineData("point", "POINT")]
        public void Dxf_draws_units_x_units_cells_of_the_named_kind_a_dark_module(string cell_type_name, string entity)
        {
            var cell_type = (Outputs_DXF.CellType)Enum.Parse(typeof(Outputs_DXF.CellType), cell_type_name);
            QR_Config qr_config = Config("HELLO");
            ByteMatrix modules = Modules(qr_config);
            int dark = Enumerable.Range(0, modules.Height).Sum(y => Enumerable.Range(0, modules.Width).Count(x => modules[x, y] == 1));

            Generator.CreateQR(qr_config, null, Dxf(cell_type));

            var pairs = Pairs(Dxf(cell_type).file);
            var frame = new[] { "SECTION", "ENDSEC", "EOF", "VERTEX", "SEQEND" };
            // Frame markers and polyline parts are left out, so one name remains for each cell;
            // each dark module draws units x units = 4 cells.
            var kinds = pairs.Where(pair => pair.Item1 == 0 && !frame.Contains(pair.Item2)).Select(pair => pair.Item2).ToList();
            Assert.All(kinds, kind => Assert.Equal(entity, kind));
            Assert.Equal(4 * dark, kinds.Count);
            // Codes 10 to 23 are corner and centre coordinates, so all of them must lie inside the
            // 50 unit square.
            Assert.All(pairs.Where(pair => pair.Item1 >= 10 && pair.Item1 <= 23), pair => Assert.InRange(Number(pair.Item2), 0, 50));
        }

        /// <summary>
        /// In DXF y grows upward, so the symbol's top row has the largest y.
        /// </summary>
        [Fact]
        public void Dxf_cells_stand_where_their_modules_are_with_the_top_row_at_the_top()
        {
            QR_Config qr_config = Config("HELLO");
            ByteMatrix modules = Modules(qr_config);
            // 50 / (29 * 2) for version 3; the 2 is the units set in Dxf.
            double cell = 50.0 / (modules.Width * 2);
            var expected = new List<Tuple<double, double>>();
            for (int row = 0; row < modules.Height; row++)
            {
                for (int column = 0; column < modules.Width; column++)
                {
                    if (modules[column, row] != 1) { continue; }
                    for (int i = 0; i < 4; i++)
                    {
                        // i % 2 is the cell's column offset and i / 2 its row offset. The centre
                        // is half a cell in from the lower left corner, so for row 0 and i = 0, y
                        // = 50 - 0.5 * cell. Rounding to 6 places hides float differences between
                        // this formula and Generator's.
                        expected.Add(Tuple.Create(Math.Round((column * 2 + i % 2 + 0.5) * cell, 6), Math.Round(50 - (row * 2 + i / 2 + 0.5) * cell, 6)));
                    }
                }
            }

            Generator.CreateQR(qr_config, null, Dxf(Outputs_DXF.CellType.circle));

            var pairs = Pairs(Dxf(Outputs_DXF.CellType.circle).file);
            var centres = new List<Tuple<double, double>>();
            for (int i = 0; i < pairs.Count; i++)
            {
                if (pairs[i].Item1 != 0 || pairs[i].Item2 != "CIRCLE") { continue; }
                // An entity's fields run up to the next code 0; ToDictionary throws if a code
                // repeats.
                var fields = pairs.Skip(i + 1).TakeWhile(pair => pair.Item1 != 0).ToDictionary(pair => pair.Item1, pair => Number(pair.Item2));
                centres.Add(Tuple.Create(Math.Round(fields[10], 6), Math.Round(fields[20], 6)));
                // A circle's radius is half its cell.
                Assert.Equal(cell / 2, fields[40], 6);
            }
            // Both lists are sorted, so the test checks positions and not the order the cells were
            // written in.
            Assert.Equal(expected.OrderBy(c => c.Item1).ThenBy(c => c.Item2), centres.OrderBy(c => c.Item1).ThenBy(c => c.Item2));
        }

        [Fact]
        public void A_text_too_long_for_the_version_throws()
        {
            // 100 characters do not fit version 1 at level M, so encoding throws before anything
            // is written, and the next line confirms no file exists.
            Assert.ThrowsAny<Exception>(() => Generator.CreateQR(Config(new string('a', 100), 1), null, Dxf(Outputs_DXF.CellType.solid)));
            Assert.False(File.Exists(Dxf(Outputs_DXF.CellType.solid).file));
        }

        [Fact]
        public void Cancel_stops_the_run_without_finishing_or_a_dxf_file()
        {
            // This handler is added after record, so record still logs the first call. Cancel then
            // makes that first row's progress check return false, and the run stops.
            Action<int, int, bool> cancel = (max, val, isFinish) => Generator.Cancel();
            Generator.OnProgress += cancel;
            try
            {
                Generator.CreateQR(Config("HELLO"), null, Dxf(Outputs_DXF.CellType.solid));
            }
            finally
            {
                // Removing the handler in finally keeps it from cancelling later runs even if
                // CreateQR throws.
                Generator.OnProgress -= cancel;
            }

            Assert.Single(progress);
            Assert.False(progress[0].Item3);
            Assert.False(File.Exists(Dxf(Outputs_DXF.CellType.solid).file));

            // The next run starts uncancelled.
            Generator.CreateQR(Config("HELLO"), null, Dxf(Outputs_DXF.CellType.solid));
            // CreateQR clears the flag at its start, and the cancel handler is gone, so this run
            // writes the file.
            Assert.True(File.Exists(Dxf(Outputs_DXF.CellType.solid).file));
        }
    }
}
