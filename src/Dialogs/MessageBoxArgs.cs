/*
 * Holds the texts, icon and cancel-button visibility that MessageBoxEx binds to, with defaults of
 * an alert icon, the title Alert and ACCEPT/CANCEL buttons.
 */
using EltaRo.Model;
using MaterialDesignThemes.Wpf;
using System.Windows;

namespace EltaRo.Dialogs
{
    public class MessageBoxArgs: ViewModelBase
    {
        /// <summary>
        /// CancelVisibility and Icon are plain auto-properties, unlike the text properties, so a
        /// change to them does not go through SetProperty.
        /// </summary>
        public Visibility CancelVisibility { get; set; }
        public PackIconKind Icon { get; set; }
        public string AcceptText
        {
            get => _acceptText; 
            set => SetProperty(ref _acceptText, value); 
        }

        public string CancelText
        {
            get => _cancelText;
            set => SetProperty(ref _cancelText, value);
        }

        public string MessageText { 
            get => _messageText;
            set =>SetProperty( ref _messageText, value); 
        }

        public string TitleText 
        { 
            get => _titleText; 
            set => SetProperty(ref _titleText, value); 
        }

        private string _acceptText;
        private string _cancelText;
        private string _messageText;
        private string _titleText;

        public MessageBoxArgs(string message = null)
        {
            CancelVisibility = Visibility.Visible;
            AcceptText = "ACCEPT";
            CancelText = "CANCEL";
            TitleText = "Alert";
            Icon = PackIconKind.AlertCircle;
            // A null message leaves MessageText unset.
            if (message != null)
            MessageText = message;
        }
    }
}
