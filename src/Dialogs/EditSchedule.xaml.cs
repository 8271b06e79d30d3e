using System.Windows.Controls;

namespace EltaRo.Dialogs
{
    /// <summary>
    /// Interaction logic for EditSchedule.xaml: edits the Schedule that is its DataContext.
    /// </summary>
    public partial class EditSchedule : UserControl
    {
        public EditSchedule()
        {
            InitializeComponent();
        }
    }
}
