/*
 * Shows a popup list of filter options owned by another window. It reports the chosen set to the
 * main window as a bit mask, where bit n stands for list item n. Item 0 excludes the others: the
 * selection handler keeps either item 0 alone or some of the other items, then passes the mask
 * with the filter type to Main.FilterOptionsSelected. ShowFilterOptions builds, fills and shows
 * the popup, and losing activation closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



namespace ForceManager
{
    /// <summary>
    /// Interaction logic for FilterOptions.xaml
    /// </summary>
    public partial class FilterOptions : Window
    {
        /// <summary>
        /// Filter kind handed back unchanged to the main window with every new mask.
        /// </summary>
        public FilterType fltrType;

        /// <summary>
        /// Current mask, bit n for list item n; the default 1 means only item 0. Each new selection
        /// is compared with it to tell whether item 0 was just picked or just left.
        /// </summary>
        public int i32FilterSelected = 1;

        public FilterOptions()
        {
            InitializeComponent();
            
            DataContext = this;
        }


        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Losing activation, as by a click elsewhere, closes the popup and returns focus to
            // its owner.
            Close();
            Owner.Focus();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape does not close the window here; it hands focus back to the owner, and
                // closing happens in Window_Deactivated once this window loses activation.
                Owner.Focus();
            }
        }

        private void lstFilterOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int i32Index;
            int i32AllOptionsSelected = 0;
            int i32OptionsSelected = 0;

            // While the window is not yet shown, ShowFilterOptions adds selections during setup;
            // returning here keeps them from reshaping the selection or notifying the main window.
            if (!IsVisible || (null == lstFilterOptions))
            {
                return;
            }

            // Mask of every item except item 0; with four items it is 0b1110 = 14.
            for (i32Index = 1; i32Index < lstFilterOptions.Items.Count; i32Index++)
            {
                i32AllOptionsSelected |= (1 << i32Index);
            }

            foreach (string strOption in lstFilterOptions.SelectedItems)
            {
                i32Index = lstFilterOptions.Items.IndexOf(strOption);
                i32OptionsSelected |= 1 << i32Index;
            }


            // When every item but item 0 is selected (four items: 14 == 14), the selection is
            // cleared and this call reports nothing to the main window.
            if (i32AllOptionsSelected == i32OptionsSelected)
            {
                lstFilterOptions.SelectedItems.Clear();
                return;
            }


            // Bit 0 clear in the previous mask means specific items were active before this
            // change.
            if (0 == (i32FilterSelected & 1))
            {
                if (0 == (i32OptionsSelected & 1))
                {
                    // The last specific item was deselected, so item 0 is reselected and the mask
                    // falls back to 1.
                    if (0 == i32OptionsSelected)
                    {
                        i32FilterSelected = 1;
                        lstFilterOptions.SelectedItems.Add(lstFilterOptions.Items[0]);
                    }
                    else
                    {
                        i32FilterSelected = i32OptionsSelected;
                    }
                }
                else
                {
                    // Item 0 was just picked, so the other items are deselected and the mask
                    // becomes 1.
                    for (i32Index = 0; i32Index < lstFilterOptions.SelectedItems.Count; i32Index++)
                    {
                        if (0 != lstFilterOptions.Items.IndexOf(lstFilterOptions.SelectedItems[i32Index]))
                        {
                            lstFilterOptions.SelectedItems.RemoveAt(i32Index);
                        }
                    }

                    i32FilterSelected = 1;
                }
            }
            else
            {
                // Item 0 was active before, so its bit is dropped to see whether a specific item
                // was added.
                i32OptionsSelected &= ~1;
                
                if (0 == i32OptionsSelected)
                {
                    i32FilterSelected = 1;
                    lstFilterOptions.SelectedItems.Add(lstFilterOptions.Items[0]);
                }
                else
                {
                    // A specific item was added, so item 0 is deselected; picking item 2 turns
                    // 0b101 into 0b100 = 4.
                    lstFilterOptions.SelectedItems.Remove(lstFilterOptions.Items[0]);
                    i32FilterSelected = i32OptionsSelected;
                }
            }

            (Application.Current.MainWindow as Main).FilterOptionsSelected(fltrType, i32FilterSelected);
        }


        public static void ShowFilterOptions(Window winOwner, FilterType fltrtp, int i32Left, int i32Top, string[] strOptions, int i32FilterSelected)
        {
            FilterOptions fo = null;


            // Both a null and an empty option list raise ArgumentNullException.
            if ((null == strOptions) || (0 == strOptions.Count()))
            {
                throw new ArgumentNullException();
            }

            fo = new FilterOptions();

            fo.Owner = winOwner;

            fo.Left = i32Left;
 	        fo.Top = i32Top;
           
            fo.i32FilterSelected = i32FilterSelected;
            
            fo.fltrType = fltrtp;

            for (int i32Index = 0; i32Index < strOptions.Count(); i32Index++)
            {
            	fo.lstFilterOptions.Items.Add(strOptions[i32Index]);

                // Option i starts selected when bit i of the mask is set; mask 5 selects options 0
                // and 2.
                if ((i32FilterSelected & (1 << i32Index)) != 0)
                {
	                fo.lstFilterOptions.SelectedItems.Add(strOptions[i32Index]);
                }
            }

            fo.Show();
        }
    }
}
