/*
 * Shows modal message boxes with the caption from caption: information and error boxes with only
 * an OK button, and a Yes/No question box owned by a given window whose answer comes back as a
 * bool.
 */
using System;
using System.Windows;

namespace dxfQR.Codes
{
    /// <summary>
    /// Message boxes titled with the program's name.
    /// </summary>
    public static class SimpleMessageBox
    {
        private const string caption = "dxfQR";

        public static void Show(string message)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowError(string message)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowError(Exception ex)
        {
            // Only the exception's Message reaches the user, so its type, inner exceptions and
            // stack trace are dropped.
            ShowError(ex.Message);
        }

        /// <summary>
        /// True when Yes is chosen.
        /// </summary>
        public static bool ShowYesNo(string message, Window owner)
        {
            // Closing the box without choosing counts as No, since only Yes gives true.
            return MessageBox.Show(owner, message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
    }
}
