/*
 * Wraps a boolean flag for binding and exposes it as a Visibility, as the inverse Visibility, and
 * as one of two icons, along with a free Tag object. The ~ operator flips the flag in place and
 * returns the same instance. The implicit bool conversion is true only when the flag is on and Tag
 * is non-null.
 */
using MaterialDesignThemes.Wpf;
using System.ComponentModel;
using System.Windows;

namespace EltaRo
{
    public class VisibilityEx: INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves both icons at the enum's default value.
        /// </summary>
        public VisibilityEx() { }
        private bool _visible;
        public VisibilityEx(PackIconKind trueIcon, PackIconKind falseIcon) { this.trueIcon = trueIcon; this.falseIcon = falseIcon; }
        PackIconKind trueIcon;
        PackIconKind falseIcon;
        object _tag;
        public static VisibilityEx operator ~(VisibilityEx obj) 
        {
            // Changes the operand itself rather than a copy, so every holder of this instance sees
            // the flip.
            obj.visible = !obj.visible;
            // Turning the flag off sets Tag to an empty string rather than null.
            if (!obj.visible) { obj.Tag = ""; }
            return obj;
        }
        public static implicit operator bool(VisibilityEx obj)
        {
            // With the flag on, a null Tag gives false and an empty-string Tag gives true.
            return obj._visible && obj._tag != null;
        }
        /// <summary>
        /// The ~ operator is the only code that sets this, and each change notifies all three
        /// dependent properties together.
        /// </summary>
        private bool visible
        {
            get { return _visible; }
            set { _visible = value; OnPropertyChanged("Visible"); OnPropertyChanged("NotVisible"); OnPropertyChanged("IconKind"); }
        }
        public object Tag
        {
            get { return _tag; }
            set { _tag = value;OnPropertyChanged(nameof(Tag)); }
        }
        public PackIconKind IconKind
        {
            get
            {
                if (!_visible) { return falseIcon; }
                return trueIcon;
            }
        }
        public Visibility Visible
        {
            get
            {
                // Hidden rather than Collapsed, so the element keeps its layout space.
                if (!_visible) { return Visibility.Hidden; }
                return Visibility.Visible;
            }
        }
        public Visibility NotVisible
        {
            get
            {
                if (!_visible) { return Visibility.Visible; }
                return Visibility.Hidden;
            }
        }
        void OnPropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
