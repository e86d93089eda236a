using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for New.xaml: picks the panel model of a new account.
    /// </summary>
    public partial class New : Window
    {
        /// <summary>
        /// Stays false when the dialog is closed with Cancel, X or Escape.
        /// </summary>
        private bool blResult = false;

        public New()
        {
            InitializeComponent();

            DataContext = this;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MouseButton.Left == e.ChangedButton)
            {
                DragMove();
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (Key.Escape == e.Key)
            {
                Close();
            }
        }

        private void bttnOk_Click(object sender, RoutedEventArgs e)
        {
            // Nothing chosen keeps the dialog open.
            if (null == cmbModel.SelectedItem)
            {
                return;
            }

            blResult = true;
            Close();
        }

        private void bttnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows the models of ForceManagerCompatibility.xml ("model.modification") and gives back the
        /// chosen one as a version line in display form (32 characters, firmware 0.0.0, English texts;
        /// the caller puts its own language into characters 30-31).
        /// </summary>
        public static bool ShowNew(Window winOwner, out string strVersionLine)
        {
            int i32Index = 0;
            string strKey = string.Empty;
            List<ForceParameter.Compatible> lstCompatible = null;
            New nw = null;

            strVersionLine = string.Empty;

            try
            {
                lstCompatible = ForceParameter.Compatibility.Read(App.strAppDirectory + "\\" + "ForceManagerCompatibility.xml");
            }
            catch (Exception ex)
            {
                Message.ShowMessage(winOwner, (Application.Current as App).FindStringResource("New"), ex.Message, MessageBoxButton.OK);
                return (false);
            }

            nw = new New();
            nw.Owner = winOwner;
            nw.lblTitle.Content = (Application.Current as App).FindStringResource("New");

            foreach (ForceParameter.Compatible cmptbl in lstCompatible)
            {
                if (!nw.cmbModel.Items.Contains(cmptbl.Key))
                {
                    nw.cmbModel.Items.Add(cmptbl.Key);
                }
            }
            if (0 < nw.cmbModel.Items.Count)
            {
                nw.cmbModel.SelectedIndex = 0;
            }

            nw.ShowDialog();

            if (!nw.blResult)
            {
                return (false);
            }

            // The key is "model.modification"; the modification follows the last dot.
            strKey = (string)nw.cmbModel.SelectedItem;
            i32Index = strKey.LastIndexOf('.');
            if (-1 == i32Index)
            {
                strVersionLine = ForceParameter.VersionLine.ToDisplay(ForceParameter.VersionLine.FromModelPipeModification(strKey));
            }
            else
            {
                strVersionLine = ForceParameter.VersionLine.ToDisplay(ForceParameter.VersionLine.FromModelPipeModification(strKey.Substring(0, i32Index) + "|" + strKey.Substring(i32Index + 1)));
            }

            return (true);
        }
    }
}
