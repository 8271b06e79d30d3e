// Stand-in for the MaterialDesignThemes.Wpf library, which NuGet does not serve here.
// Written from ZenleTia's own calls: DialogHost shows each dialog over the window's content,
// the newest on top, until CloseDialogCommand or its DialogSession closes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);
    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    public class DialogOpenedEventArgs : EventArgs
    {
        public DialogOpenedEventArgs(DialogSession session) { Session = session; }
        public DialogSession Session { get; }
    }

    public class DialogClosingEventArgs : EventArgs
    {
        public DialogClosingEventArgs(DialogSession session, object parameter) { Session = session; Parameter = parameter; }
        public DialogSession Session { get; }
        public object Parameter { get; }
        internal bool IsCancelled { get; private set; }
        /// <summary>Keeps the dialog open with its content.</summary>
        public void Cancel() => IsCancelled = true;
    }

    /// <summary>
    /// Routed from a button inside a dialog, it closes that dialog with the button's
    /// CommandParameter. Called from code with no target, from any thread, it closes the newest
    /// open dialog.
    /// </summary>
    public class CloseDialogRoutedCommand : RoutedCommand
    {
        public new void Execute(object parameter, IInputElement target) =>
            Application.Current.Dispatcher.Invoke(() => DialogHost.current?.sessions.LastOrDefault()?.Close(parameter));
    }

    public class DialogSession
    {
        readonly DialogHost host;
        readonly Border overlay;
        readonly DialogClosingEventHandler closing;
        readonly TaskCompletionSource<object> result = new TaskCompletionSource<object>();

        internal DialogSession(DialogHost host, object content, DialogClosingEventHandler closing)
        {
            this.host = host;
            this.closing = closing;
            overlay = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)),
                Child = new ContentPresenter { Content = content, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }
            };
            overlay.CommandBindings.Add(new CommandBinding(DialogHost.CloseDialogCommand, (sender, e) => Close(e.Parameter)));
        }

        public bool IsEnded { get; private set; }
        internal Task<object> Task => result.Task;

        internal void Open()
        {
            host.Children.Add(overlay);
            host.sessions.Add(this);
            CommandManager.InvalidateRequerySuggested();
        }

        public void Close() => Close(null);

        /// <summary>The closing handler runs first; unless it cancels, the content goes and the session ends.</summary>
        public void Close(object parameter)
        {
            if (IsEnded)
                return;
            var args = new DialogClosingEventArgs(this, parameter);
            closing?.Invoke(host, args);
            if (args.IsCancelled)
                return;
            IsEnded = true;
            ((ContentPresenter)overlay.Child).Content = null;
            host.Children.Remove(overlay);
            host.sessions.Remove(this);
            result.SetResult(parameter);
        }
    }

    /// <summary>Wraps the window's content; dialogs are laid over it.</summary>
    public class DialogHost : Grid
    {
        public static CloseDialogRoutedCommand CloseDialogCommand { get; } = new CloseDialogRoutedCommand();

        internal static DialogHost current;
        internal readonly List<DialogSession> sessions = new List<DialogSession>();

        public DialogHost()
        {
            current = this;
        }

        public static Task<object> Show(object content, DialogClosingEventHandler closingEventHandler) =>
            Show(content, null, closingEventHandler);

        /// <summary>Returns at once; the task completes with the parameter the dialog closed with.</summary>
        public static Task<object> Show(object content, DialogOpenedEventHandler openedEventHandler = null, DialogClosingEventHandler closingEventHandler = null)
        {
            if (current == null)
                throw new InvalidOperationException("No DialogHost has been created.");
            var session = new DialogSession(current, content, closingEventHandler);
            session.Open();
            openedEventHandler?.Invoke(current, new DialogOpenedEventArgs(session));
            return session.Task;
        }
    }
}
