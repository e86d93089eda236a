/*
 * Holds one page's title and the tables it contains, raising PropertyChanged with the name "Title"
 * only when the title's value really changes, so bindings refresh without redundant events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace ForceManager
{
    public class PageView : INotifyPropertyChanged
    {
        //Implement INotifyPropertyChanged.PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        //User defined INotifyPropertyChanged implementation
        private void NotifyPropertyChanged(String strPropertyName)
        {
            // The event field is null while nothing is subscribed, and invoking it then would
            // throw.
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
        /// A plain List, so adding or removing tables raises no change notification.
        /// </summary>
        public List<TableView> TableViewList = new List<TableView>();
    }
}
