using System.Windows.Controls;

namespace EltaRo.Dialogs
{
    /// <summary>
    /// Interaction logic for EditGroup.xaml: edits the GroupItem that is its DataContext.
    /// </summary>
    public partial class EditGroup : UserControl
    {
        public EditGroup()
        {
            InitializeComponent();
        }
    }
}
