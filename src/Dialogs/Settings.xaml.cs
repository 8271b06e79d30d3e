/*
 * Shows the current App.Licence together with the revision history and about text from the
 * application settings, and lets the user renew the licence. Renew runs doRegister on a background
 * task, which asks ProductInfo.DoRegister for a new result from the stored details and applies it
 * with Update.
 */
using MaterialDesignThemes.Wpf;
using CyriVex.Security;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace EltaRo.Dialogs
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        public Settings()
        {
            InitializeComponent();
            DataContext = App.Licence;
            revisionHistory.DataContext = EltaRo.Properties.Settings.Default.Revision;
            aboutUs.DataContext = EltaRo.Properties.Settings.Default.AboutUs;
        }

        private void Renew_Click(object sender, RoutedEventArgs e)
        {
            Task.Run(doRegister);
        }

        private async Task doRegister()
        {
            try
            {
                RegResult result = await CyriVex.Security.ProductInfo.DoRegister(App.Licence.MachineCode, App.Licence.BusinessName, App.Licence.Mobile, App.Licence.Email);
                // A result with no pcode leaves the licence and CanRegister unchanged; a rejected
                // one re-enables Renew and keeps the dialog open.
                if (result.pcode != null && result.pcode != "")
                {
                    bool register = App.Licence.Update(result);
                    if (register)
                        DialogHost.CloseDialogCommand.Execute(null, null);
                    App.Licence.CanRegister = !register;
                    return;
                }
            }
            catch (Exception ex)
            {
                App.Log(ex);
            }
        }
    }
}
