/*
 * A progress window in which setting Message shows the message alone, and setting Value moves the
 * bar and redraws the text as the message followed by the percentage of the bar's maximum.
 */
using System.Windows;
using System.Windows.Controls;

namespace dxfQR.SubWindows
{
    /// <summary>
    /// ProgressWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressWindow : Window
    {
        private string message = "";

        public int Value
        {
            get { return (int)progress_bar.Value; }
            set
            {
                progress_bar.Value = value;

                // For example, a value of 25 with a maximum of 200 gives 12.5, shown with one
                // decimal as "Creating...  12.5 %".
                double per = progress_bar.Value / progress_bar.Maximum * 100;
                message_textblock.Text = Message + "  " + per.ToString("0.0") + " %";
            }
        }

        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
                message_textblock.Text = value;
            }
        }

        /// <summary>
        /// Read by the owner's Closing handler to tell closes started in code apart from closes
        /// made by the user.
        /// </summary>
        public bool IsClosing { get; set; } = false;

        public ProgressWindow()
        {
            InitializeComponent();
        }
    }
}
