// Stand-in for the MaterialDesignThemes.Wpf library, which NuGet does not serve here.
// ColorZone draws its Background behind its content; HintAssist.Hint shows in an empty text box
// (Themes/StandIn.xaml); ColorZoneAssist.Foreground is kept for the view and changes nothing.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public enum ColorZoneMode { PrimaryMid }

    public class ColorZone : ContentControl
    {
        public ColorZoneMode Mode { get; set; }
    }

    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached(
            "Hint", typeof(object), typeof(HintAssist), new PropertyMetadata(null));

        public static object GetHint(DependencyObject element) => element.GetValue(HintProperty);
        public static void SetHint(DependencyObject element, object value) => element.SetValue(HintProperty, value);
    }

    public static class ColorZoneAssist
    {
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.RegisterAttached(
            "Foreground", typeof(Brush), typeof(ColorZoneAssist), new PropertyMetadata(null));

        public static Brush GetForeground(DependencyObject element) => (Brush)element.GetValue(ForegroundProperty);
        public static void SetForeground(DependencyObject element, Brush value) => element.SetValue(ForegroundProperty, value);
    }
}
