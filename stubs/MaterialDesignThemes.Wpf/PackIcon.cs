// Stand-in for the MaterialDesignThemes.Wpf library, which NuGet does not serve here.
// There is no icon art: a PackIcon shows its Kind's name as text, so that buttons holding only
// an icon can still be told apart.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>The icons ZenleTia names.</summary>
    public enum PackIconKind
    {
        AlertCircle, AlertCircleOutline, Close, Cog, ContentCopy, Delete, Download, Drag, FolderZip,
        GoogleDrive, License, Magnify, Pencil, Play, PlayCircleOutline, Plus, Shuffle, SortAscending,
        Star, Stop, StopPlayCircle, Web, WindowClose, WindowMaximize, WindowMinimize, WindowRestore
    }

    public class PackIcon : TextBlock
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            nameof(Kind), typeof(PackIconKind), typeof(PackIcon),
            new PropertyMetadata(default(PackIconKind), (icon, e) => ((PackIcon)icon).Text = e.NewValue.ToString()));

        public PackIcon()
        {
            Text = Kind.ToString();
        }

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }
}
