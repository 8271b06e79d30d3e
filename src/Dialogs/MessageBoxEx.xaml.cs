/*
 * Shows a MessageBoxArgs as a dialog through DialogHost and passes its OK button clicks on to
 * OkClickEvent subscribers.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;

namespace EltaRo.Dialogs
{
    /// <summary>
    /// Interaction logic for MessageBoxEx.xaml
    /// </summary>
    public partial class MessageBoxEx : UserControl
    {
        MessageBoxArgs message;
        public MessageBoxEx(MessageBoxArgs message)
        {
            InitializeComponent();
            this.message = message;
            DataContext = message;
        }
        public event EventHandler OkClickEvent;

        private void OkClick(object sender, RoutedEventArgs e)
        {
            OkClickEvent?.Invoke(sender,e);
        }

        /// <summary>
        /// Plain-text shortcut with the usual defaults, except that the accept button reads OK.
        /// </summary>
        public static void Show(string message, DialogClosingEventHandler closingEventHandler = null)
        {
            Show(new MessageBoxArgs (message) { AcceptText="OK" }, closingEventHandler);
        }
        public static void Show(MessageBoxArgs message, DialogClosingEventHandler closingEventHandler = null)
        {
            MessageBoxEx messageBox = new MessageBoxEx(message);
            // With a closing handler the caller decides the outcome, so Cancel keeps the
            // visibility set in the args; without one, Cancel is hidden by writing into the
            // caller's own args object, which also affects any later use of it.
            if (closingEventHandler != null)
                DialogHost.Show(messageBox, closingEventHandler);
            else
            {
                messageBox.message.CancelVisibility = Visibility.Hidden;
                DialogHost.Show(messageBox);
            }
        }
    }
}
