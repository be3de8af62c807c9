/*
 * Runs at WPF start-up and turns the command-line arguments into QR code settings, acting on them
 * from the console and then either keeping them in StartUpObj or shutting the application down.
 * Arguments are read left to right. Each option updates two parallel copies of the state: the
 * generator objects (QR_Config, Outputs_Image, Outputs_DXF and the enable flags) and a SaveData
 * record that can be saved, loaded or passed on. Order matters: -load_settings overwrites whatever
 * came before it, and -create generates from whatever has been set up to that point.
 */
using dxfQR.Codes;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace dxfQR
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Win32 AttachConsole. With -1 it attaches to the console of the parent process, so
        /// Console.WriteLine output from this windowed application appears in the terminal that
        /// launched it.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern bool AttachConsole(int processId);

        /// <summary>
        /// Walks e.Args with a manual index so that options taking a value can consume the
        /// following token. Any exception ends the loop and is reported through the catch block
        /// below. The window decision at the end runs whether or not parsing failed.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The return value is ignored. When there is no parent console, the Console.WriteLine
            // calls below have nowhere visible to write.
            AttachConsole(-1);
            // Materialised as lists so that List.Find can look up the entry matching a parsed
            // version or error-correction level.
            var version_obj = QR_Version.GetVersions().ToList();
            var EC_Level_obj = QR_Level.GetLevels().ToList();
            // initc holds the settings in the form SaveData stores them, with the numbers kept as
            // strings. The three objects after it hold the typed values that Generator.CreateQR
            // consumes, so each option below writes both.
            SaveData initc = new SaveData();
            QR_Config qr_config = new QR_Config();
            Outputs_Image outputs_image = new Outputs_Image();
            Outputs_DXF outputs_dxf = new Outputs_DXF();
            // The three flags start true only when there are no arguments at all. Once any
            // argument is given, image output, DXF output and the window all stay off unless an
            // option turns them on.
            bool isimage = e.Args.Length == 0, isdxf = e.Args.Length == 0, iswindow = e.Args.Length == 0;
            // Declared outside the try block so that the catch block can name the option being
            // processed, and the code after it can pass on the loaded file path.
            string load_file = null, param = null;
            var args = e.Args;
            // Prints an empty line before any option output.
            Console.WriteLine();
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    param = args[i];
                    string s = null;
                    // Index of the last argument. A value-taking option reads args[++i] only when
                    // another token follows, so a trailing option gets the empty string as its
                    // value.
                    int end_element = args.Length - 1;
                    switch (param)
                    {
                        case "-v":
                        case "-version":
                            {
                                // Prints the version and continues with the remaining arguments
                                // rather than exiting.
                                Console.WriteLine("dxfQR " + SystemData.App_Version);
                            }
                            break;
                        case "-h":
                        case "-help":
                            {
                                // Reads the help text from the application resource
                                // Files/command_line.txt via Application.GetResourceStream rather
                                // than from a file beside the executable.
                                using (StreamReader sr = new StreamReader(Application.GetResourceStream(new Uri("Files/command_line.txt", UriKind.Relative)).Stream))
                                {
                                    Console.WriteLine(sr.ReadToEnd());
                                }
                            }
                            break;
                        case "-config_qr_version":
                            {
                                // The next token is taken as the value whatever it looks like.
                                // "-config_qr_version -h" prints this option's help, and any other
                                // token is parsed as an integer.
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("QR code version. (1 - 40)");
                                }
                                else
                                {
                                    // int.Parse throws on an empty or non-numeric value, which
                                    // sends control to the catch block and stops processing of all
                                    // later arguments.
                                    qr_config.version = int.Parse(s);
                                    // The version number is stored in qr_config before the lookup.
                                    // The matching QR_Version entry supplies the version and tips
                                    // text recorded in initc.
                                    QR_Version qr_Version = version_obj.Find(item => item.version == qr_config.version);
                                    initc.qr_config_version = qr_Version.version;
                                    initc.qr_config_version_tips = qr_Version.tips;
                                    Console.WriteLine("QR Version : " + qr_Version.ToString());
                                }
                            }
                            break;
                        case "-config_qr_error_correction_level":
                            {
                                // Only the exact uppercase letters L, M, Q and H change the level.
                                // Any other value leaves qr_config.error_correction_level as it
                                // was.
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("QR code error correction level. (L, M, Q, H)");
                                }
                                else if (s == "L")
                                {
                                    qr_config.error_correction_level = ZXing.QrCode.Internal.ErrorCorrectionLevel.L;
                                }
                                else if (s == "M")
                                {
                                    qr_config.error_correction_level = ZXing.QrCode.Internal.ErrorCorrectionLevel.M;
                                }
                                else if (s == "Q")
                                {
                                    qr_config.error_correction_level = ZXing.QrCode.Internal.ErrorCorrectionLevel.Q;
                                }
                                else if (s == "H")
                                {
                                    qr_config.error_correction_level = ZXing.QrCode.Internal.ErrorCorrectionLevel.H;
                                }
                                // Runs even when the value was not recognised, so an unknown
                                // letter re-records whatever level qr_config already holds,
                                // provided it is not null.
                                if (qr_config.error_correction_level != null)
                                {
                                    // Finds the QR_Level whose EC_Level() result compares equal
                                    // with == to the chosen ZXing level, then copies its
                                    // correction and name into initc.
                                    var EC_Level = EC_Level_obj.Find(item => item.EC_Level() == qr_config.error_correction_level);
                                    initc.qr_config_error_correction_level_correction = EC_Level.correction;
                                    initc.qr_config_error_correction_level_name = EC_Level.name;
                                    Console.WriteLine("QR ErrorCorrectionLevel : " + EC_Level.ToString());
                                }
                            }
                            break;
                        case "-config_qr_text":
                            {
                                // The text is taken verbatim as the single next token. A trailing
                                // -config_qr_text sets the text to the empty string instead of
                                // failing.
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("QR text data.");
                                }
                                else
                                {
                                    qr_config.text = s;
                                    initc.qr_config_input_text = qr_config.text;
                                    Console.WriteLine("QR TextData : " + qr_config.text);
                                }
                            }
                            break;
                        case "-outputs_image_enable":
                            {
                                // Only "true" and "false" change the flag. Any other value keeps
                                // the current setting but still writes it to initc.
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("If true, output QR image.");
                                }
                                else if (s == "true")
                                {
                                    isimage = true;
                                    Console.WriteLine("Outputs Image : Enable");
                                }
                                else if (s == "false")
                                {
                                    isimage = false;
                                    Console.WriteLine("Outputs Image : Disable");
                                }
                                initc.outputs_image_enable = isimage;
                            }
                            break;
                        case "-outputs_image_width":
                            {
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("QR image width.");
                                }
                                else
                                {
                                    // initc keeps the width as its string form. For example,
                                    // "-outputs_image_width 300" stores 300 in outputs_image.width
                                    // and "300" in initc.outputs_image_width.
                                    outputs_image.width = int.Parse(s);
                                    initc.outputs_image_width = outputs_image.width.ToString();
                                    Console.WriteLine("Outputs Image Width : " + outputs_image.width.ToString());
                                }
                            }
                            break;
                        case "-outputs_image_file_path":
                            {
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("Output image file path.");
                                }
                                else
                                {
                                    // The path is stored as given. Nothing is checked or created
                                    // here; that happens only when -create runs.
                                    outputs_image.file = s;
                                    initc.outputs_image_file = outputs_image.file;
                                    Console.WriteLine("Outputs Image File : " + outputs_image.file);
                                }
                            }
                            break;
                        case "-outputs_dxf_enable":
                            {
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("If true, output QR dxf.");
                                }
                                else if (s == "true")
                                {
                                    // Setting this flag does not check that a DXF width or path
                                    // has been given; the flag is only read when -create picks
                                    // which outputs to pass.
                                    isdxf = true;
                                    Console.WriteLine("Outputs DXF : Enable");
                                }
                                else if (s == "false")
                                {
                                    isdxf = false;
                                    Console.WriteLine("Outputs DXF : Disable");
                                }
                                initc.outputs_dxf_enable = isdxf;
                            }
                            break;
                        case "-outputs_dxf_width":
                            {
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("QR dxf width.");
                                }
                                else
                                {
                                    // double.Parse uses the current culture, so the decimal
                                    // separator expected for a value such as 12.5 follows the
                                    // system locale.
                                    outputs_dxf.width = double.Parse(s);
                                    initc.outputs_dxf_width = outputs_dxf.width.ToString();
                                    Console.WriteLine("Outputs DXF Width : " + outputs_dxf.width.ToString());
                                }
                            }
                            break;
                        case "-outputs_dxf_units":
                            {
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("QR dxf units. (Example 1Block = 1x1)");
                                }
                                else
                                {
                                    // Printed as NxN, so "-outputs_dxf_units 2" reports "2x2" for
                                    // one block.
                                    outputs_dxf.units = int.Parse(s);
                                    initc.outputs_dxf_units = outputs_dxf.units.ToString();
                                    Console.WriteLine("Outputs DXF 1Block Units : " + outputs_dxf.units.ToString() + "x" + outputs_dxf.units.ToString());
                                }
                            }
                            break;
                        case "-outputs_dxf_cell_type":
                            {
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("QR dxf cell type.");
                                }
                                else
                                {
                                    // Maps the names solid, solid_circle, circle and point to
                                    // CellType values. Any other name, including an empty value,
                                    // falls back to solid. Unlike the other options, nothing is
                                    // printed to confirm the choice.
                                    outputs_dxf.cell_type = s == "solid" ? Outputs_DXF.CellType.solid : s == "solid_circle" ? Outputs_DXF.CellType.solid_circle : s == "circle" ? Outputs_DXF.CellType.circle : s == "point" ? Outputs_DXF.CellType.point : Outputs_DXF.CellType.solid;
                                    initc.outputs_dxf_cell_type = outputs_dxf.cell_type;
                                }
                            }
                            break;
                        case "-outputs_dxf_file_path":
                            {
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("Output dxf file path.");
                                }
                                else
                                {
                                    outputs_dxf.file = s;
                                    initc.outputs_dxf_file = outputs_dxf.file;
                                    Console.WriteLine("Outputs DXF File : " + outputs_dxf.file);
                                }
                            }
                            break;
                        case "-load_settings":
                            {
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("Load setting file.");
                                }
                                else
                                {
                                    // Replaces initc wholesale with the loaded record, so settings
                                    // given earlier on the command line are discarded and only
                                    // options after this one can override the file.
                                    initc = SaveData.Load(s);
                                    // The version and level objects are built from the stored
                                    // fields rather than looked up in the lists above, so the
                                    // file's values are used as they are.
                                    QR_Version qr_Version = new QR_Version(initc.qr_config_version, initc.qr_config_version_tips);
                                    QR_Level EC_Level = new QR_Level(initc.qr_config_error_correction_level_name, initc.qr_config_error_correction_level_correction);
                                    int int_out = 0;
                                    double double_out = 0;
                                    qr_config.version = qr_Version.version;
                                    qr_config.error_correction_level = EC_Level.EC_Level();
                                    qr_config.text = initc.qr_config_input_text;
                                    isimage = initc.outputs_image_enable;
                                    // Stored numbers that fail to parse become 0 instead of
                                    // throwing. For example, an empty outputs_image_width gives an
                                    // image width of 0.
                                    outputs_image.width = int.TryParse(initc.outputs_image_width, out int_out) ? int_out : 0;
                                    outputs_image.file = initc.outputs_image_file;
                                    isdxf = initc.outputs_dxf_enable;
                                    outputs_dxf.width = double.TryParse(initc.outputs_dxf_width, out double_out) ? double_out : 0;
                                    outputs_dxf.units = int.TryParse(initc.outputs_dxf_units, out int_out) ? int_out : 0;
                                    outputs_dxf.cell_type = initc.outputs_dxf_cell_type;
                                    outputs_dxf.file = initc.outputs_dxf_file;
                                    // Remembered so that, when the window opens, StartUpObj can be
                                    // told which file the settings came from.
                                    load_file = s;

                                    Console.WriteLine("Load Settings : " + s);
                                    Console.WriteLine("QR Version : " + qr_config.version.ToString());
                                    Console.WriteLine("QR ErrorCorrectionLevel : " + EC_Level.name);
                                    Console.WriteLine("QR TextData : " + qr_config.text);
                                    Console.WriteLine("Outputs Image Enable : " + isimage.ToString());
                                    Console.WriteLine("Outputs Image Width : " + outputs_image.width.ToString());
                                    Console.WriteLine("Outputs Image File : " + outputs_image.file);
                                    Console.WriteLine("Outputs DXF Enable : " + isdxf.ToString());
                                    Console.WriteLine("Outputs DXF Width : " + outputs_dxf.width.ToString());
                                    Console.WriteLine("Outputs DXF 1Block Units : " + outputs_dxf.units.ToString() + "x" + outputs_dxf.units.ToString());
                                    Console.WriteLine("Outputs DXF Cell Type : " + outputs_dxf.cell_type.ToString());
                                    Console.WriteLine("Outputs DXF File : " + outputs_dxf.file);
                                }
                            }
                            break;
                        case "-save_settings":
                            {
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("Save setting file.");
                                }
                                else
                                {
                                    // Saves initc as it stands at this point in the argument
                                    // order, so only options before -save_settings are included.
                                    // The window flag is never written to initc.
                                    SaveData.Save(s, initc);
                                    Console.WriteLine("Save Settings : " + s);
                                    Console.WriteLine("QR Version : " + initc.qr_config_version.ToString());
                                    Console.WriteLine("QR ErrorCorrectionLevel : " + initc.qr_config_error_correction_level_name);
                                    Console.WriteLine("QR TextData : " + initc.qr_config_input_text);
                                    Console.WriteLine("Outputs Image Enable : " + initc.outputs_image_enable.ToString());
                                    Console.WriteLine("Outputs Image Width : " + initc.outputs_image_width);
                                    Console.WriteLine("Outputs Image File : " + initc.outputs_image_file);
                                    Console.WriteLine("Outputs DXF Enable : " + initc.outputs_dxf_enable.ToString());
                                    Console.WriteLine("Outputs DXF Width : " + initc.outputs_dxf_width);
                                    Console.WriteLine("Outputs DXF 1Block Units : " + initc.outputs_dxf_units + "x" + initc.outputs_dxf_units);
                                    Console.WriteLine("Outputs DXF Cell Type : " + initc.outputs_dxf_cell_type.ToString());
                                    Console.WriteLine("Outputs DXF File : " + initc.outputs_dxf_file);
                                }
                            }
                            break;
                        case "-create":
                            {
                                // Peeks at the next token without consuming it, because -create
                                // takes no value. The token is then handled as its own option on
                                // the next pass, except -h or -help, which is skipped.
                                s = (i < end_element) ? args[i + 1] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    ++i;
                                    Console.WriteLine("Create and output QR code files.");
                                }
                                else
                                {
                                    Console.WriteLine("Create Start");
                                    // The handler is removed after the run, so a second -create
                                    // prints each progress line once.
                                    Action<int, int, bool> on_progress = (int max, int progress_val, bool isFinish) =>
                                    {
                                        // Prints lines such as "Creating... 3/10" while running
                                        // and "Complete! 10/10" when isFinish is true.
                                        Console.WriteLine((isFinish ? "Complete! " : "Creating... ") + progress_val.ToString() + "/" + max.ToString());
                                    };
                                    Generator.OnProgress += on_progress;
                                    // A disabled output is passed as null, so with both flags
                                    // false CreateQR is called with neither output object.
                                    Outputs_Image outputs_image_val = isimage ? outputs_image : null;
                                    Outputs_DXF outputs_dxf_val = isdxf ? outputs_dxf : null;
                                    // Generates synchronously from the state set up so far.
                                    // Options after -create do not affect this run, and a second
                                    // -create later runs again with the updated state.
                                    try { Generator.CreateQR(qr_config, outputs_image_val, outputs_dxf_val); }
                                    finally { Generator.OnProgress -= on_progress; }
                                }
                            }
                            break;
                        case "-app_window_enable":
                            {
                                // Only "true" and "false" change the flag. Unlike the output
                                // flags, this setting is not copied into initc, so it is never
                                // saved or loaded.
                                s = (i < end_element) ? args[++i] : "";
                                if (s == "-h" || s == "-help")
                                {
                                    Console.WriteLine("If true, open window.");
                                }
                                else if (s == "true")
                                {
                                    iswindow = true;
                                    Console.WriteLine("Application Window : Enable");
                                }
                                else if (s == "false")
                                {
                                    iswindow = false;
                                    Console.WriteLine("Application Window : Disable");
                                }
                            }

                            break;
                        default:
                            // An unrecognised token is reported and skipped, and parsing carries
                            // on with the next argument.
                            Console.WriteLine("Wrong command. Please check with -help.");
                            break;
                    }

                }

            }
            catch (Exception ex)
            {
                // Joins the messages of the exception and all its inner exceptions with no
                // separator, then names the option token (not its value) that was being handled
                // when the failure happened.
                string exs = "";
                while (ex != null)
                {
                    exs += ex.Message;
                    ex = ex.InnerException;
                }
                Console.WriteLine("Error : " + exs + " (" + param + ")");
            }
            // Reached after normal completion and after a caught error alike, so a failed argument
            // still opens the window if the window flag is true at that point.
            if (iswindow)
            {
                // Hands the collected settings and the loaded settings path, or null if none was
                // loaded, to StartUpObj's static members.
                StartUpObj.Init_Obj = initc;
                StartUpObj.Loaded_File = load_file;
            }
            else
            {
                // With the window disabled, the application ends here once all console work is
                // done.
                Application.Current.Shutdown();
            }
        }
    }
}
