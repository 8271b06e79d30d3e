using System.Windows.Controls;
using EltaRo.Model;

namespace EltaRo.Dialogs
{
    /// <summary>
    /// Interaction logic for ConvertDialog.xaml: shows the progress of a conversion.
    /// </summary>
    public partial class ConvertDialog : UserControl
    {
        public ConvertDialog(ConvertStatus status)
        {
            InitializeComponent();
            DataContext = status;
        }
    }
}
