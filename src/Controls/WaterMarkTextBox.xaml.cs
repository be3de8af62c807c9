/*
 * A TextBox that keeps a flag, VisibleParentWaterMarkText, which its style can use to decide when
 * to draw the hint held in WaterMarkText. The flag is recomputed from focus and text after every
 * focus change and text change, and whenever either property changes. Both properties are also
 * announced through PropertyChanged, so bindings that rely on INotifyPropertyChanged see their
 * changes as well as dependency property changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace dxfQR.Controls
{
    /// <summary>
    /// Watermarkなテキストボックスを作成
    /// </summary>
    public class WaterMarkTextBox : TextBox, INotifyPropertyChanged
    {
        static WaterMarkTextBox()
        {
            // Points the default style key at this type, so WPF looks up a style keyed to
            // WaterMarkTextBox instead of reusing the plain TextBox style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(WaterMarkTextBox),
                new FrameworkPropertyMetadata(typeof(WaterMarkTextBox)));
        }

        public static readonly DependencyProperty WaterMarkTextProperty =
            DependencyProperty.Register(
                "WaterMarkText",
                typeof(string),
                typeof(WaterMarkTextBox),
                new FrameworkPropertyMetadata(string.Empty, OnWaterMarkTextChanged));

        /// <summary>
        /// The default is false. A value set from outside does not stick, because the change
        /// callback immediately recomputes the flag from focus and text.
        /// </summary>
        public static readonly DependencyProperty VisibleParentWaterMarkTextProperty =
            DependencyProperty.Register(
                "VisibleParentWaterMarkText",
                typeof(bool),
                typeof(WaterMarkTextBox),
                new FrameworkPropertyMetadata(OnVisibleParentWaterMarkTextChanged));

        /// <summary>
        /// Forwards changes of the two dependency properties to PropertyChanged, then lets TextBox
        /// handle the change as usual.
        /// </summary>
        protected override void OnPropertyChanged(
            DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == WaterMarkTextProperty)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WaterMarkText"));
            }
            else if (e.Property == VisibleParentWaterMarkTextProperty)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VisibleParentWaterMarkText"));
            }
            base.OnPropertyChanged(e);
        }

        public string WaterMarkText
        {
            get { return (string)GetValue(WaterMarkTextProperty); }
            set { SetValue(WaterMarkTextProperty, value); }
        }

        public bool VisibleParentWaterMarkText
        {
            get { return (bool)GetValue(VisibleParentWaterMarkTextProperty); }
            set { SetValue(VisibleParentWaterMarkTextProperty, value); }
        }

        private static void OnWaterMarkTextChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((WaterMarkTextBox)o).UpdateVisibleParentWaterMarkText();
        }

        /// <summary>
        /// Recomputing from inside the callback does not loop: the recomputed value either equals
        /// the one just set, or differs and is set once more, and setting an equal value raises no
        /// further change.
        /// </summary>
        private static void OnVisibleParentWaterMarkTextChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((WaterMarkTextBox)o).UpdateVisibleParentWaterMarkText();
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            UpdateVisibleParentWaterMarkText();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            UpdateVisibleParentWaterMarkText();
            base.OnLostFocus(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            UpdateVisibleParentWaterMarkText();
            base.OnTextChanged(e);
        }

        /// <summary>
        /// True only when the box is unfocused and its text is null or empty. For example, an empty
        /// box that gains focus turns the flag off, so the hint disappears while typing.
        /// </summary>
        private void UpdateVisibleParentWaterMarkText()
        {
            this.VisibleParentWaterMarkText =
                (this.IsFocused == false) &&
                (string.IsNullOrEmpty(this.Text));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
