/*
 * A text viewer window that loads the file named by ResourceFilePath when it loads and on reload,
 * and shows the caret's line and character index as the selection moves. It zooms by changing the
 * font size one point at a time, from the buttons or the mouse wheel. Zoom reports the font size
 * as a percentage of 12 points.
 */
using dxfQR.Codes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace dxfQR.SubWindows
{
    /// <summary>
    /// TextWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class TextWindow : Window
    {
        public string ResourceFilePath { get; set; } = null;

        public TextWindow()
        {
            InitializeComponent();
        }

        public string ResourceText
        {
            get
            {
                return text_textbox.Text;
            }
            set
            {
                text_textbox.Text = value;
            }
        }

        public string CaretLine
        {
            get
            {
                // The line index is zero-based, so one is added: a caret on the first line shows
                // 1.
                int row = text_textbox.GetLineIndexFromCharacterIndex(text_textbox.CaretIndex);
                return (row + 1).ToString();
            }
        }

        public string CaretIndex
        {
            get
            {
                return text_textbox.CaretIndex.ToString();
            }
        }
        
        public int Zoom
        {
            // Truncated to an int: a font size of 13 gives 108, and 18 gives 150.
            get { return (int)(text_textbox.FontSize / 12 * 100); }
        }


        //---------------------
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            if (ResourceFilePath != null)
            {
                // Loading happens only when a path was set before the window loaded; otherwise the
                // text box keeps whatever ResourceText already holds.
                ResourceText = SystemData.LoadResourceTextFiles(ResourceFilePath);
            }
        }

        private void text_textbox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel zoom works only when a resource file is set. A positive delta zooms in, a
            // negative delta zooms out, and zero does nothing.
            if (ResourceFilePath != null)
            {
                if (e.Delta > 0) { Resource_ZoomIn_Click(sender, e); }
                else if (e.Delta < 0) { Resource_ZoomOut_Click(sender, e); }
            }
        }

        private void text_textbox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Skips selection events raised before the text box has loaded.
            if (text_textbox.IsLoaded)
            {
                caret_line_textblock.Text = CaretLine;
                caret_index_textblock.Text = CaretIndex;
            }
        }

        private void Resource_Reload_Click(object sender, RoutedEventArgs e)
        {
            // Reloading replaces the text, so the caret labels are refreshed here rather than left
            // waiting for the next selection change.
            ResourceText = SystemData.LoadResourceTextFiles(ResourceFilePath);
            caret_line_textblock.Text = CaretLine;
            caret_index_textblock.Text = CaretIndex;
        }

        private void Resource_ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Steps are one point each and stop at the limits. At 35 points Zoom is 291, so one
            // more step reaches 36 points and 300, after which zoom-in does nothing. Zoom-out
            // stops at 6 points, where Zoom is 50.
            if (Zoom < 300)
            {
                text_textbox.FontSize += 1D;
                text_zoom_label.Text = Zoom + " %";
            }
        }

        private void Resource_ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            if (Zoom > 50)
            {
                text_textbox.FontSize -= 1D;
                text_zoom_label.Text = Zoom + " %";
            }
        }
    }
}
