using System.Windows.Controls;

namespace EltaRo.Dialogs
{
    /// <summary>
    /// Interaction logic for EditPlayList.xaml: edits the PlayList that is its DataContext.
    /// </summary>
    public partial class EditPlayList : UserControl
    {
        public EditPlayList()
        {
            InitializeComponent();
        }
    }
}
