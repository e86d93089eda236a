/*
 * Describes one table for display: its title, column header metadata, row collection, frozen
 * column count and the DataGrid it is shown in. Title and FrozenColumnCount notify listeners on
 * change through the private NotifyPropertyChanged helper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace ForceManager
{
    public class TableView : INotifyPropertyChanged
    {
        //Implement INotifyPropertyChanged.PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        //User defined INotifyPropertyChanged implementation
        private void NotifyPropertyChanged(String strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }//NotifyPropertyChanged

        private string strTitle = string.Empty;
        public string Title
        {
            get
            {
                return strTitle;
            }
            set
            {
                if (value != strTitle)
                {
                    strTitle = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// XmlIgnore keeps the control out of XML serialization, so after deserializing this field
        /// is null.
        /// </summary>
        [XmlIgnore]
        public DataGrid dtgrd;

        public List<CellMetadata> ColHeaderList = new List<CellMetadata>();

        /// <summary>
        /// Unlike ColHeaderList, an ObservableCollection raises CollectionChanged when rows are
        /// added or removed.
        /// </summary>
        public ObservableCollection<RowView> RowViewList = new ObservableCollection<RowView>();

        private int i32FrozenColumnCount;
        public int FrozenColumnCount
        {
            get
            {
                return i32FrozenColumnCount;
            }
            set
            {
                // Setting the current value, say 2 again, raises nothing; no range check is made,
                // so negative counts are stored too.
                if (value != i32FrozenColumnCount)
                {
                    i32FrozenColumnCount = value;
                    NotifyPropertyChanged("FrozenColumnCount");
                }
            }
        }


    }
}
