/*
 * The main window gathers the QR settings (version, error correction level and text) and the
 * options for an image output and a DXF output. It validates them and hands them to Generator,
 * either for a preview or for a background run shown in a progress window. The same form state is
 * converted to and from SaveData: CreateSaveData reads the controls for saving, and Deploy writes
 * a loaded or new SaveData back into them. The current file path lives in loaded_file_textblock;
 * Load, Save As, drop and New set it, and Save reuses it. Each help menu item opens at most one
 * text window per title, tracked in the windows dictionary.
 */
using dxfQR.Codes;
using dxfQR.SubWindows;
using Microsoft.VisualBasic;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace dxfQR
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Open help windows keyed by title. An entry is null while its window is closed, so each
        /// title has at most one live window.
        /// </summary>
        private Dictionary<string, Window> windows = new Dictionary<string, Window>();

        /// <summary>
        /// Built once. These lists serve as the combo box sources and are also searched by Deploy
        /// for the index of a saved version or level.
        /// </summary>
        private List<QR_Version> qr_versions = QR_Version.GetVersions().ToList();
        private List<QR_Level> qr_levels = QR_Level.GetLevels().ToList();

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Turns all image output inputs on or off together; the enable checkbox itself stays
        /// active so the user can switch back.
        /// </summary>
        private void Outputs_Image_Available(bool isEnable)
        {
            outputs_image_directory_button.IsEnabled = isEnable;
            outputs_image_directory_textbox.IsEnabled = isEnable;
            outputs_image_filename_textbox.IsEnabled = isEnable;
            outputs_image_width_textbox.IsEnabled = isEnable;
        }

        private void Outputs_DXF_Available(bool isEnable)
        {
            outputs_dxf_directory_button.IsEnabled = isEnable;
            outputs_dxf_directory_textbox.IsEnabled = isEnable;
            outputs_dxf_filename_textbox.IsEnabled = isEnable;
            outputs_dxf_width_textbox.IsEnabled = isEnable;
            outputs_dxf_units_textbox.IsEnabled = isEnable;
            outputs_dxf_celltype_combobox.IsEnabled = isEnable;
        }

        /// <summary>
        /// Throws with a message for the first missing selection. Callers catch it and show it, and
        /// rely on it so the later casts of SelectedItem are not null.
        /// </summary>
        private void Check_QR_Config()
        {
            if (qr_config_text_version_combobox.SelectedItem == null) { throw new Exception("Please select QR Version."); }
            if (qr_config_text_level_combobox.SelectedItem == null) { throw new Exception("Please select Error correction level."); }
        }

        private void Check_Outputs_Image()
        {
            int width = 0;
            // StrConv with Narrow first turns full-width characters into half-width ones, so a
            // width typed as "５００" still parses as 500. The parsed value is not range-checked
            // here.
            if (!int.TryParse(Strings.StrConv(outputs_image_width_textbox.Text, VbStrConv.Narrow), out width))
            {
                throw new Exception("Cannot convert outputs image width to integer.");
            }

            // Lower-cased so that ".PNG" and ".png" are treated alike.
            string extention = Path.GetExtension(outputs_image_filename_textbox.Text).ToLower();

            string folder_path = outputs_image_directory_textbox.Text;
            // An empty directory is allowed; Path.Combine then yields just the file name.
            if (!string.IsNullOrEmpty(folder_path) && !Directory.Exists(folder_path))
            {
                throw new Exception("Image outputs directory is not found.");
            }

            // An empty extension passes, so a file name without one is accepted; only a completely
            // empty name is rejected below.
            if (!string.IsNullOrEmpty(extention) &&
                extention != ".png" && extention != ".jpg" && extention != ".jpeg" &&
                extention != ".gif" && extention != ".bmp" && extention != ".emf" &&
                extention != ".wmf" && extention != ".tif" && extention != ".tiff")
            {
                throw new Exception("Image output does not support this extention.(*" + extention + ")\nSupports(*.png, *.jpg, *.jpeg, *.gif, *.bmp, *.emf, *.wmf, *.tif, *.tiff)");
            }
            if (string.IsNullOrEmpty(outputs_image_filename_textbox.Text)) { throw new Exception("Image output name is empty."); }
        }

        private void Check_Outputs_DXF()
        {
            double width = 0;
            if (!double.TryParse(Strings.StrConv(outputs_dxf_width_textbox.Text, VbStrConv.Narrow), out width))
            {
                throw new Exception("Cannot convert outputs dxf width to real figures.");
            }

            int units = 0;
            if (!int.TryParse(Strings.StrConv(outputs_dxf_units_textbox.Text, VbStrConv.Narrow), out units))
            {
                throw new Exception("Cannot convert units to integer.");
            }
            // Units must be a positive integer, while the width only has to parse as a number.
            if (units <= 0) { throw new Exception("Units cannot be 0 or less."); }

            if (outputs_dxf_celltype_combobox.SelectedIndex < 0) { throw new Exception("No cell type selected."); }

            string extention = Path.GetExtension(outputs_dxf_filename_textbox.Text).ToLower();

            string folder_path = outputs_dxf_directory_textbox.Text;
            if (!string.IsNullOrEmpty(folder_path) && !Directory.Exists(folder_path))
            {
                throw new Exception("DXF output directory is not found.");
            }

            // As with images, a name without an extension is accepted, and any extension other
            // than ".dxf" is refused after lower-casing.
            if (!string.IsNullOrEmpty(extention) && extention != ".dxf")
            {
                throw new Exception("DXF output does not support this extention.(*" + extention + ")\nSupport(*.dxf)");
            }
            if (string.IsNullOrEmpty(outputs_dxf_filename_textbox.Text)) { throw new Exception("DXF output name is empty."); }
        }

        /// <summary>
        /// Works before a version, level or cell type is picked: missing selections are stored as
        /// 0, "" and solid.
        /// </summary>
        private SaveData CreateSaveData()
        {
            QR_Version qr_version = qr_config_text_version_combobox.SelectedItem as QR_Version;
            QR_Level qr_level = qr_config_text_level_combobox.SelectedItem as QR_Level;

            // Directory and file name are joined into one path per output; Deploy later splits
            // them back apart with GetDirectoryName and GetFileName.
            return new SaveData()
            {
                qr_config_version = qr_version?.version ?? 0,
                qr_config_version_tips = qr_version?.tips ?? "",
                qr_config_error_correction_level_name = qr_level?.name ?? "",
                qr_config_error_correction_level_correction = qr_level?.correction ?? 0,
                qr_config_input_text = qr_config_text_textbox.Text,

                outputs_image_enable = outputs_image_enable_checkbox.IsChecked.Value,
                outputs_image_width = outputs_image_width_textbox.Text,
                outputs_image_file = Path.Combine(outputs_image_directory_textbox.Text, outputs_image_filename_textbox.Text),

                outputs_dxf_enable = outputs_dxf_enable_checkbox.IsChecked.Value,
                outputs_dxf_width = outputs_dxf_width_textbox.Text,
                outputs_dxf_units = outputs_dxf_units_textbox.Text,
                outputs_dxf_cell_type = outputs_dxf_celltype_combobox.SelectedItem as Outputs_DXF.CellType? ?? Outputs_DXF.CellType.solid,
                outputs_dxf_file = Path.Combine(outputs_dxf_directory_textbox.Text, outputs_dxf_filename_textbox.Text),
            };
        }

        private void Deploy(SaveData savedata)
        {
            // Cleared because the preview would no longer match the values about to be set.
            qr_config_preview_image.Source = null;

            // IndexOf compares with Equals, so whether the saved version is found depends on how
            // QR_Version defines equality. When nothing matches, it returns -1, which leaves the
            // combo box with no selection. The level is looked up the same way.
            qr_config_text_version_combobox.SelectedIndex = qr_versions.IndexOf(new QR_Version(savedata.qr_config_version, savedata.qr_config_version_tips));
            qr_config_text_level_combobox.SelectedIndex = qr_levels.IndexOf(new QR_Level(savedata.qr_config_error_correction_level_name, savedata.qr_config_error_correction_level_correction));
            qr_config_text_textbox.Text = savedata.qr_config_input_text;

            outputs_image_enable_checkbox.IsChecked = savedata.outputs_image_enable;
            outputs_image_width_textbox.Text = savedata.outputs_image_width;
            // An empty saved path leaves both boxes empty, so their watermarks show the desktop
            // folder and the default file name.
            outputs_image_directory_textbox.Text = !string.IsNullOrEmpty(savedata.outputs_image_file) ? Path.GetDirectoryName(savedata.outputs_image_file) : "";
            outputs_image_filename_textbox.Text = !string.IsNullOrEmpty(savedata.outputs_image_file) ? Path.GetFileName(savedata.outputs_image_file) : "";

            outputs_dxf_enable_checkbox.IsChecked = savedata.outputs_dxf_enable;
            outputs_dxf_width_textbox.Text = savedata.outputs_dxf_width;
            outputs_dxf_units_textbox.Text = savedata.outputs_dxf_units;
            // The saved cell type is selected by value, which matches because the combo box items
            // are the enum values themselves.
            outputs_dxf_celltype_combobox.SelectedItem = savedata.outputs_dxf_cell_type;
            outputs_dxf_directory_textbox.Text = !string.IsNullOrEmpty(savedata.outputs_dxf_file) ? Path.GetDirectoryName(savedata.outputs_dxf_file) : "";
            outputs_dxf_filename_textbox.Text = !string.IsNullOrEmpty(savedata.outputs_dxf_file) ? Path.GetFileName(savedata.outputs_dxf_file) : "";

            // Enabling follows the saved checkbox states here, because setting IsChecked in code
            // does not raise the Click handlers that normally do this.
            Outputs_Image_Available(savedata.outputs_image_enable);
            Outputs_DXF_Available(savedata.outputs_dxf_enable);
        }

        //--------------------------
        private void main_window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once at load: fills the combo boxes, sets the watermark hints and applies
            // start-up data if there is any.
            main_window.Title += " ver" + SystemData.App_Version;

            qr_config_text_version_combobox.ItemsSource = qr_versions;
            qr_config_text_level_combobox.ItemsSource = qr_levels;

            // The cell type combo box holds the enum values themselves, so SelectedItem can be
            // cast straight back to Outputs_DXF.CellType.
            outputs_dxf_celltype_combobox.ItemsSource = Enum.GetValues(typeof(Outputs_DXF.CellType));

            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

            // Watermarks are only hints; the text boxes stay empty, and an empty directory later
            // combines into a bare file name.
            outputs_image_directory_textbox.WaterMarkText = desktop;
            outputs_image_filename_textbox.WaterMarkText = "dxfQR.png";
            outputs_dxf_directory_textbox.WaterMarkText = desktop;
            outputs_dxf_filename_textbox.WaterMarkText = "dxfQR.dxf";
             
            // Without start-up data, the form keeps its XAML defaults and no path is shown. With
            // it, the path label appears only if a file was named.
            if (StartUpObj.Init_Obj == null)
            {
                loaded_file_textblock.Visibility = Visibility.Hidden;
            }
            else
            {
                Deploy(StartUpObj.Init_Obj);
                if (StartUpObj.Loaded_File != null)
                {
                    loaded_file_textblock.Text = StartUpObj.Loaded_File;
                    loaded_file_textblock.Visibility = Visibility.Visible;
                }
                else
                {
                    loaded_file_textblock.Visibility = Visibility.Hidden;
                }
            }
        }

        private void qr_config_text_version_combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any change of version, level or text clears the preview, so it never shows a code
            // built from older settings. The IsLoaded check skips events raised while the window
            // is still being built.
            if (main_window.IsLoaded) { qr_config_preview_image.Source = null; }
        }

        private void qr_config_text_level_combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (main_window.IsLoaded) { qr_config_preview_image.Source = null; }
        }

        private void qr_config_text_textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (main_window.IsLoaded) { qr_config_preview_image.Source = null; }
        }

        private void qr_config_preview_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                QR_Config qr_config = new QR_Config();
                // Validation runs before the casts below, which would otherwise dereference null
                // when nothing is selected.
                Check_QR_Config();
                qr_config.version = (qr_config_text_version_combobox.SelectedItem as QR_Version).version;
                qr_config.error_correction_level = (qr_config_text_level_combobox.SelectedItem as QR_Level).EC_Level();
                qr_config.text = qr_config_text_textbox.Text;
                qr_config_preview_image.Source = Generator.PreviewQR(qr_config);
            }
            catch (Exception ex)
            {
                // Validation and generator errors are shown in a dialog, and the preview is left
                // as it was.
                SimpleMessageBox.ShowError(ex);
            }
        }

        private void outputs_image_enable_checkbox_Click(object sender, RoutedEventArgs e)
        {
            // Click fires only on user interaction, which is why Deploy calls the same helpers
            // itself.
            Outputs_Image_Available(outputs_image_enable_checkbox.IsChecked.Value);
        }

        private void outputs_dxf_enable_checkbox_Click(object sender, RoutedEventArgs e)
        {
            Outputs_DXF_Available(outputs_dxf_enable_checkbox.IsChecked.Value);
        }

        private void outputs_image_directory_button_Click(object sender, RoutedEventArgs e)
        {
            VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog();
            // Cancelling the dialog leaves the directory text unchanged.
            if (dialog.ShowDialog().Value == true)
            {
                outputs_image_directory_textbox.Text = dialog.SelectedPath;
            }
        }

        private void outputs_dxf_units_textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            int units = 0;
            // The label updates only when the text parses. For example, "２５" narrows to "25" and
            // shows "1 Block = 25 x "; text that does not parse leaves the previous label in
            // place.
            if (int.TryParse(Strings.StrConv(outputs_dxf_units_textbox.Text, VbStrConv.Narrow), out units))
            {
                outputs_dxf_units_textblock.Text = "1 Block = " + units.ToString() + " x ";
            }
        }

        private void outputs_dxf_directory_button_Click(object sender, RoutedEventArgs e)
        {
            VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog();
            if (dialog.ShowDialog().Value == true)
            {
                outputs_dxf_directory_textbox.Text = dialog.SelectedPath;
            }
        }

        private async void create_button_Click(object sender, RoutedEventArgs e)
        {
            // Builds the generator inputs and validates only the outputs that are enabled. It then
            // runs Generator.CreateQR on a worker thread while the main window is disabled and a
            // progress window follows the run.
            try
            {
                QR_Config qr_config = new QR_Config();
                // Null means that output is turned off; both values are passed to CreateQR as they
                // are.
                Outputs_Image outputs_image = null;
                Outputs_DXF outputs_dxf = null;

                Check_QR_Config();
                qr_config.version = (qr_config_text_version_combobox.SelectedItem as QR_Version).version;
                qr_config.error_correction_level = (qr_config_text_level_combobox.SelectedItem as QR_Level).EC_Level();
                qr_config.text = qr_config_text_textbox.Text;

                if (outputs_image_enable_checkbox.IsChecked.Value)
                {
                    Check_Outputs_Image();
                    outputs_image = new Outputs_Image();
                    // Parse cannot fail here, because Check_Outputs_Image has already parsed the
                    // same narrowed text. The same holds for the DXF values below.
                    outputs_image.width = int.Parse(Strings.StrConv(outputs_image_width_textbox.Text, VbStrConv.Narrow));
                    outputs_image.file = Path.Combine(outputs_image_directory_textbox.Text, outputs_image_filename_textbox.Text);
                }

                if (outputs_dxf_enable_checkbox.IsChecked.Value)
                {
                    Check_Outputs_DXF();
                    outputs_dxf = new Outputs_DXF();
                    outputs_dxf.width = double.Parse(Strings.StrConv(outputs_dxf_width_textbox.Text, VbStrConv.Narrow));
                    outputs_dxf.units = int.Parse(Strings.StrConv(outputs_dxf_units_textbox.Text, VbStrConv.Narrow));
                    // The direct cast works because Check_Outputs_DXF has already rejected a
                    // missing selection, and the items are CellType values.
                    outputs_dxf.cell_type = (Outputs_DXF.CellType)outputs_dxf_celltype_combobox.SelectedItem;
                    outputs_dxf.file = Path.Combine(outputs_dxf_directory_textbox.Text, outputs_dxf_filename_textbox.Text);
                }


                // Any validation failure above throws before this point, so no progress window is
                // shown for invalid input.
                var progress = new ProgressWindow();
                progress.Title = "dxfQR";
                progress.Message = "Creating...";
                progress.Value = 0;
                progress.IsClosing = false;
                progress.Owner = main_window;

                // IsClosing separates closes made by this code (completion, failure) from the user
                // closing the window. Only a user close asks about cancelling and calls
                // Generator.Cancel; answering No keeps the window open.
                progress.Closing += (object obj, System.ComponentModel.CancelEventArgs args) =>
                {
                    if (progress.IsClosing == false)
                    {
                        if (SimpleMessageBox.ShowYesNo("Would you like to cancel?", progress) == true)
                        {
                            Generator.Cancel();
                            progress.IsClosing = true;
                        }
                        else
                        {
                            args.Cancel = true;
                        }
                    }
                };

                // Show is modeless, so the handler carries on and starts the run while the window
                // is open.
                progress.Show();

                // Progress is raised from the worker thread, so UI changes go through the
                // dispatcher. The lambda is async, so Invoke returns at the await, and the
                // one-second "Complete!" pause does not block the worker.
                // Removed again once the run ends, so the next Create does not drive this window.
                Action<int, int, bool> on_progress = (int max, int val, bool isFinish) =>
                {
                    this.Dispatcher.Invoke(async () =>
                    {
                        progress.Value = val;
                        if (isFinish)
                        {
                            progress.Message = "Complete!";
                            progress.IsClosing = true;
                            await Task.Delay(1000);
                            progress.Close();
                        }
                    });
                };
                // Subscribed before the run starts so the first progress report is not missed.
                Generator.OnProgress += on_progress;

                // Disabling the main window blocks a second Create and any edits to the form
                // during the run.
                this.IsEnabled = false;

                // Awaiting frees the UI thread, so the dispatcher calls made from the worker can
                // run while CreateQR works.
                await Task.Run(() =>
                {
                    try
                    {
                        Generator.CreateQR(qr_config, outputs_image, outputs_dxf);
                    }
                    catch (Exception ex)
                    {
                        // Cleanup runs on the UI thread before the rethrow, because the handler
                        // list, IsEnabled and the progress window are all touched there. IsClosing
                        // is set first so the Closing handler does not ask about cancelling.
                        this.Dispatcher.Invoke(() =>
                        {
                            Generator.OnProgress -= on_progress;
                            this.IsEnabled = true;
                            progress.IsClosing = true;
                            progress.Close();
                        });
                        // The rethrown exception surfaces from the await and reaches the outer
                        // catch, which shows it.
                        throw ex;
                    }
                });

                // Reached only when CreateQR returns normally; the progress window is closed by
                // the on_progress callback when it reports completion.
                Generator.OnProgress -= on_progress;
                this.IsEnabled = true;
            }
            catch (Exception ex)
            {
                SimpleMessageBox.ShowError(ex);
            }
        }

        //--------------------------
        private void file_new_menuitem_Click(object sender, RoutedEventArgs e)
        {
            // A fresh SaveData resets the form and forgets the current file, so a later Save falls
            // through to Save As.
            var savedata = new SaveData();
            Deploy(savedata);
            loaded_file_textblock.Text = "";
            loaded_file_textblock.Visibility = Visibility.Hidden;
        }

        private void file_load_menuitem_Click(object sender, RoutedEventArgs e)
        {
            VistaOpenFileDialog dialog = new VistaOpenFileDialog();
            dialog.DefaultExt = ".dat";
            dialog.Filter = "*.dat|*.dat;";
            if (dialog.ShowDialog().Value == true)
            {
                SaveData savedata = null;
                // A load error is shown here; savedata then stays null, so the generic failure
                // message below appears as well.
                try { savedata = SaveData.Load(dialog.FileName); }
                catch (Exception ex) { SimpleMessageBox.ShowError(ex); }

                if (savedata != null)
                {
                    Deploy(savedata);
                    loaded_file_textblock.Text = dialog.FileName;
                    loaded_file_textblock.Visibility = Visibility.Visible;
                    SimpleMessageBox.Show("Load Success.");
                }
                else
                {
                    SimpleMessageBox.ShowError("Failed to load file.");
                }
            }
        }

        private void file_save_menuitem_Click(object sender, RoutedEventArgs e)
        {
            // The current file path is read back from the label. An empty or missing path fails
            // File.Exists and falls through to Save As.
            string filepath = loaded_file_textblock.Text;
            if (File.Exists(filepath))
            {
                bool result = false;
                // result becomes true only if Save returns without throwing. On failure, the
                // exception is shown first and then the generic failure message.
                try { SaveData.Save(filepath, CreateSaveData()); result = true; }
                catch (Exception ex) { SimpleMessageBox.ShowError(ex); }

                if (result)
                {
                    loaded_file_textblock.Text = filepath;
                    loaded_file_textblock.Visibility = Visibility.Visible;
                    SimpleMessageBox.Show("Save Success.");
                }
                else
                {
                    SimpleMessageBox.ShowError("Failed to save file.");
                }
            }
            else
            {
                file_save_as_menuitem_Click(sender, e);
            }
        }

        private void file_save_as_menuitem_Click(object sender, RoutedEventArgs e)
        {
            VistaSaveFileDialog dialog = new VistaSaveFileDialog();
            dialog.FileName = "dxfQR.dat";
            dialog.DefaultExt = ".dat";
            dialog.Filter = "*.dat|*.dat;";

            if (dialog.ShowDialog().Value == true)
            {
                bool result = false;
                // Same success and failure handling as Save; the form is snapshotted with
                // CreateSaveData at the moment of saving.
                try { SaveData.Save(dialog.FileName, CreateSaveData()); result = true; }
                catch (Exception ex) { SimpleMessageBox.ShowError(ex); }

                if (result)
                {
                    // The saved path becomes the current file, so a later Save writes there
                    // without asking.
                    loaded_file_textblock.Text = dialog.FileName;
                    loaded_file_textblock.Visibility = Visibility.Visible;
                    SimpleMessageBox.Show("Save Success.");
                }
                else
                {
                    SimpleMessageBox.ShowError("Failed to save file.");
                }
            }
        }

        private void help_history_menuitem_Click(object sender, RoutedEventArgs e)
        {
            string title = "History";
            string filepath = "Files/history.txt";

            // The entry is added first so the indexer below does not throw for a title used for
            // the first time. The Closing handler sets the entry back to null, so the next click
            // builds a new window instead of focusing a closed one.
            if (windows.Keys.Contains(title) == false) { windows.Add(title, null); }
            if (windows[title] == null)
            {
                TextWindow window = new TextWindow();
                window.Owner = main_window;
                window.Title = title;
                window.ResourceFilePath = filepath;
                window.Closing += (object obj, System.ComponentModel.CancelEventArgs args) =>
                {
                    windows[title] = null;
                };
                windows[title] = window;
                window.Show();
            }
            else
            {
                windows[title].Focus();
            }
        }

        private void help_howto_menuitem_Click(object sender, RoutedEventArgs e)
        {
            string title = "HowTo";
            string filepath = "Files/howto.txt";

            if (windows.Keys.Contains(title) == false) { windows.Add(title, null); }
            // Same single-window pattern as History, with a fixed size of 450 by 450.
            if (windows[title] == null)
            {
                TextWindow window = new TextWindow();
                window.Owner = main_window;
                window.Title = title;
                window.ResourceFilePath = filepath;
                window.Width = 450;
                window.Height = 450;
                window.Closing += (object obj, System.ComponentModel.CancelEventArgs args) =>
                {
                    windows[title] = null;
                };
                windows[title] = window;
                window.Show();
            }
            else
            {
                windows[title].Focus();
            }
        }

        private void help_commandlist_menuitem_Click(object sender, RoutedEventArgs e)
        {
            string title = "CommandList";
            string filepath = "Files/command_line.txt";

            if (windows.Keys.Contains(title) == false) { windows.Add(title, null); }
            // Same single-window pattern as History, with a fixed size of 450 by 450.
            if (windows[title] == null)
            {
                TextWindow window = new TextWindow();
                window.Owner = main_window;
                window.Title = title;
                window.ResourceFilePath = filepath;
                window.Width = 450;
                window.Height = 450;
                window.Closing += (object obj, System.ComponentModel.CancelEventArgs args) =>
                {
                    windows[title] = null;
                };
                windows[title] = window;
                window.Show();
            }
            else
            {
                windows[title].Focus();
            }
        }

        private void help_about_menuitem_Click(object sender, RoutedEventArgs e)
        {
            string title = "About";
            string filepath = "Files/about.txt";

            if (windows.Keys.Contains(title) == false) { windows.Add(title, null); }
            // Same single-window pattern as History, with a fixed size of 580 by 450.
            if (windows[title] == null)
            {
                TextWindow window = new TextWindow();
                window.Owner = main_window;
                window.Title = title;
                window.ResourceFilePath = filepath;
                window.Width = 580;
                window.Height = 450;
                window.Closing += (object obj, System.ComponentModel.CancelEventArgs args) =>
                {
                    windows[title] = null;
                };
                windows[title] = window;
                window.Show();
            }
            else
            {
                windows[title].Focus();
            }
        }

        //--------------------------
        private void main_window_Drop(object sender, DragEventArgs e)
        {
            // Anything other than dropped files is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) == false)
            {
                SimpleMessageBox.ShowError("Invalid file format.");
                return;
            }

            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            // Only one file is accepted; dropping several at once is rejected.
            if (files.Length > 1)
            {
                SimpleMessageBox.ShowError("Invalid file format.");
                return;
            }
            string filepath = files[0];
            
            string extention = Path.GetExtension(filepath);
            // The comparison is case-sensitive, so only the exact lower-case ".dat" extension is
            // accepted.
            if (extention != ".dat")
            {
                SimpleMessageBox.ShowError("Invalid file format.");
                return;
            }

            SaveData savedata = null;
            // Same handling as the Load menu: an error is shown, savedata stays null, and the
            // generic failure message follows.
            try { savedata = SaveData.Load(filepath); }
            catch (Exception ex) { SimpleMessageBox.ShowError(ex); }

            if (savedata != null)
            {
                // On success, the dropped file becomes the current file for later Save calls.
                Deploy(savedata);
                loaded_file_textblock.Text = filepath;
                loaded_file_textblock.Visibility = Visibility.Visible;
                SimpleMessageBox.Show("Load Success.");
            }
            else
            {
                SimpleMessageBox.ShowError("Failed to load file.");
            }
        }
    }
}
