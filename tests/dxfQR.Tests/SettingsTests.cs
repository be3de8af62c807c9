/*
 * Tests the XML round trip of SaveData and the value equality of QR_Version and QR_Level that lets
 * a saved selection be found again. They also test the mapping of level names to ZXing levels, and
 * that the help text files are built into the assembly's WPF resources. Each test works in its own
 * temporary folder, which Dispose deletes.
 */
using dxfQR.Codes;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;
using ZXing.QrCode.Internal;

namespace dxfQR.Tests
{
    public class SettingsTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public SettingsTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Saved_settings_load_back_with_every_field()
        {
            var data = new SaveData()
            {
                qr_config_version = 7,
                qr_config_version_tips = "tips",
                qr_config_error_correction_level_name = "Q",
                qr_config_error_correction_level_correction = 25,
                qr_config_input_text = "テキスト\nline",
                outputs_image_enable = true,
                outputs_image_width = "300",
                outputs_image_file = @"C:\out\qr.png",
                outputs_dxf_enable = true,
                outputs_dxf_width = "12.5",
                outputs_dxf_units = "3",
                outputs_dxf_cell_type = Outputs_DXF.CellType.point,
                outputs_dxf_file = @"C:\out\qr.dxf",
            };
            string path = Path.Combine(dir, "settings.dat");
            SaveData.Save(path, data);
            SaveData loaded = SaveData.Load(path);

            // Reflection walks every public field, so a field added later is checked without
            // changing the test.
            foreach (FieldInfo field in typeof(SaveData).GetFields())
            {
                // Fields are compared as boxed objects with Equals, which works for the strings,
                // numbers, bools and the enum here.
                Assert.Equal(field.GetValue(data), field.GetValue(loaded));
            }
        }

        [Fact]
        public void Loading_a_missing_or_foreign_file_throws()
        {
            // A missing file fails in StreamReader; text that is not XML fails in XmlSerializer.
            Assert.ThrowsAny<Exception>(() => SaveData.Load(Path.Combine(dir, "missing.dat")));
            string foreign = Path.Combine(dir, "foreign.dat");
            File.WriteAllText(foreign, "not settings");
            Assert.ThrowsAny<Exception>(() => SaveData.Load(foreign));
        }

        /// <summary>
        /// The window turns saved settings back into a selection with IndexOf.
        /// </summary>
        [Fact]
        public void Saved_version_and_level_are_found_again_in_the_lists()
        {
            // versions[9] is version 10, whose tip is 57 x 57 modules, since 17 + 10 * 4 = 57.
            var versions = QR_Version.GetVersions().ToList();
            var levels = QR_Level.GetLevels().ToList();
            Assert.Equal(Enumerable.Range(1, 40), versions.Select(v => v.version));

            string path = Path.Combine(dir, "settings.dat");
            // Only the version and level fields are set; the others keep their defaults.
            SaveData.Save(path, new SaveData()
            {
                qr_config_version = versions[9].version,
                qr_config_version_tips = versions[9].tips,
                qr_config_error_correction_level_name = levels[2].name,
                qr_config_error_correction_level_correction = levels[2].correction,
            });
            SaveData loaded = SaveData.Load(path);

            // IndexOf uses Equals, so both the number and the tip must match.
            Assert.Equal(9, versions.IndexOf(new QR_Version(loaded.qr_config_version, loaded.qr_config_version_tips)));
            Assert.Equal(2, levels.IndexOf(new QR_Level(loaded.qr_config_error_correction_level_name, loaded.qr_config_error_correction_level_correction)));
            // The same name with another correction is not found, because Equals compares both
            // fields.
            Assert.Equal(-1, levels.IndexOf(new QR_Level("Q", 30)));
        }

        [Fact]
        public void Level_names_map_to_zxing_levels_and_anything_else_to_null()
        {
            Assert.Equal(new[] { ErrorCorrectionLevel.L, ErrorCorrectionLevel.M, ErrorCorrectionLevel.Q, ErrorCorrectionLevel.H },
                QR_Level.GetLevels().Select(level => level.EC_Level()));
            // The empty name of a new SaveData maps to null.
            Assert.Null(new QR_Level(new SaveData().qr_config_error_correction_level_name, 0).EC_Level());
        }

        /// <summary>
        /// -help and the Help windows read these through Application.GetResourceStream.
        /// </summary>
        [Fact]
        public void Help_text_files_are_wpf_resources()
        {
            Assembly assembly = typeof(SaveData).Assembly;
            // A WPF build puts Resource files into the manifest resource named after the assembly
            // with ".g.resources", and its keys are lower-case paths.
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("dxfQR.g.resources")))
            {
                var keys = reader.Cast<System.Collections.DictionaryEntry>().Select(entry => (string)entry.Key).ToList();
                Assert.Contains("files/command_line.txt", keys);
                Assert.Contains("files/history.txt", keys);
                Assert.Contains("files/howto.txt", keys);
                Assert.Contains("files/about.txt", keys);
            }
        }
    }
}
