// Stand-in for Ookii.Dialogs.Wpf, which the package registry here does not serve. It holds only
// the members that main_window.xaml.cs calls, and hands on to the framework's own dialogs.
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        public string SelectedPath { get; set; } = "";

        public bool? ShowDialog()
        {
            // This stub always shows the older WinForms folder tree, unlike Ookii, which shows the
            // Vista-style folder picker on Vista and later and falls back to that tree only on
            // older systems.
            using (FolderBrowserDialog dialog = new FolderBrowserDialog() { SelectedPath = SelectedPath })
            {
                if (dialog.ShowDialog() != DialogResult.OK) { return false; }
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }

    public abstract class VistaFileDialog
    {
        private readonly Microsoft.Win32.FileDialog dialog;

        protected VistaFileDialog(Microsoft.Win32.FileDialog dialog)
        {
            this.dialog = dialog;
        }

        public string DefaultExt
        {
            get { return dialog.DefaultExt; }
            set { dialog.DefaultExt = value; }
        }

        public string Filter
        {
            get { return dialog.Filter; }
            set { dialog.Filter = value; }
        }

        public string FileName
        {
            get { return dialog.FileName; }
            set { dialog.FileName = value; }
        }

        public bool? ShowDialog()
        {
            return dialog.ShowDialog();
        }
    }

    public class VistaOpenFileDialog : VistaFileDialog
    {
        public VistaOpenFileDialog() : base(new Microsoft.Win32.OpenFileDialog()) { }
    }

    public class VistaSaveFileDialog : VistaFileDialog
    {
        public VistaSaveFileDialog() : base(new Microsoft.Win32.SaveFileDialog()) { }
    }
}
