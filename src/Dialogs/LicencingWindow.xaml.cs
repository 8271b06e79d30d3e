/*
 * Collects licence details in a dialog, fills the machine-code picker from
 * ProductInfo.MachineCodes and binds the form to one LicenceEntity. doRegister runs on a
 * background task right after construction and again when Activate is clicked with no product
 * code. It either uses the typed-in fields as they are or asks ProductInfo.DoRegister for a
 * result, then applies that result with LicenceEntity.Update. Activate with a product code applies
 * the fields directly, stores the entity in App.Licence and closes the dialog.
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
    /// Interaction logic for LicencingWindow.xaml
    /// </summary>
    public partial class LicencingWindow : UserControl
    {
        /// <summary>
        /// Bound as DataContext; every handler here reads and writes this one entity.
        /// </summary>
        LicenceEntity licenceItem;
        public LicencingWindow()
        {
            InitializeComponent();
            licenceItem = new LicenceEntity();
            foreach (ObjectMap<string> map in ProductInfo.MachineCodes)
                machineCode.Items.Add(map);
            // Picks the first machine code only when nothing is selected yet, so an empty list
            // leaves the picker blank.
            if (machineCode.Items.Count > 0 && machineCode.SelectedIndex < 0)
                machineCode.SelectedIndex = 0;
            DataContext = licenceItem;
            // This first attempt runs with canAlert still false, so a failure is only logged and a
            // success closes the dialog.
            Task.Run(doRegister);
        }
        /// <summary>
        /// False for the automatic attempt from the constructor; Activate_Click sets it to true and
        /// nothing resets it, so later attempts show errors in a message box and do not close the
        /// dialog on success.
        /// </summary>
        bool canAlert = false;

        private async Task doRegister()
        {
            try
            {
                licenceItem.CanRegister = false;
                RegResult result;
                // When all four fields are filled the result is built locally without calling
                // DoRegister; MachineCode is not part of this check.
                if (licenceItem.ProductCode != null && licenceItem.ProductCode != "" &&
                    licenceItem.Email != null && licenceItem.Email != "" &&
                    licenceItem.BusinessName != null && licenceItem.BusinessName != "" &&
                    licenceItem.Mobile != null && licenceItem.Mobile != "")
                {
                    result = new RegResult()
                           {
                               email = licenceItem.Email,
                               pcode = licenceItem.ProductCode,
                               name = licenceItem.BusinessName,
                               mobile = licenceItem.Mobile,
                               mcode = licenceItem.MachineCode
                           };
                }
                else
                    result = await ProductInfo.DoRegister(licenceItem.MachineCode, licenceItem.BusinessName, licenceItem.Mobile, licenceItem.Email);
                // A null or empty pcode counts as no result and falls through to re-enable
                // registration.
                if (result.pcode != null && result.pcode != "")
                {
                    bool product = licenceItem.Update(result);
                    if (product && !canAlert)
                        DialogHost.CloseDialogCommand.Execute(null,null);
                    licenceItem.CanRegister = !product;
                    return;
                }
            }
            catch (Exception ex)
            {
                string alert  = "Key is invalid or error occure please contact service support.\n\r" + ex.Message;
                // The message box appears only for user-started attempts, while the error is
                // always logged.
                if (canAlert)
                  System.Windows.MessageBox.Show(alert);
                App.LogError(alert);
            }
            licenceItem.CanRegister = true;
        }

        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no product code, Activate asks for one through doRegister with alerts
                // turned on.
                if (licenceItem.ProductCode == null || licenceItem.ProductCode == "")
                {
                    canAlert = true;
                    Task.Run(doRegister);
                    return;
                }
                RegResult result = new RegResult()
                {
                    email = licenceItem.Email,
                    pcode = licenceItem.ProductCode,
                    name = licenceItem.BusinessName,
                    mobile = licenceItem.Mobile,
                    mcode = licenceItem.MachineCode
                };
                // The dialog closes whether or not Update accepted the details; CanRegister stays
                // true when it did not.
                bool register = licenceItem.Update(result);
                App.Licence = licenceItem;
                licenceItem.CanRegister = !register;
                DialogHost.CloseDialogCommand.Execute(null, null);
            }
            catch (Exception ex)
            {
                App.Log(ex);
            }
        }

        private void machineCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (machineCode.SelectedIndex >= 0)
            {
                licenceItem.CanRegister = true;
                // Copies the chosen map's Value into the entity and re-enables registering for the
                // new machine code.
                licenceItem.MachineCode = ((ObjectMap<string>)machineCode.SelectedItem).Value;
            }
        }
    }
}
