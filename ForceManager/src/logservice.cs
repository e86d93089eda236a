/*
 * Loads the screen layout for a device version from an XML file, fills its cells and log tables
 * with starting content, and writes a layout back to XML. DataView holds pages of parameter
 * tables, status tables and log tables. Read deserializes it, fills each row's display values from
 * the cell defaults and fills each log table with Capacity empty records. GetCellValue finds one
 * cell's display value by Identifier, Order and BitNumber. LogTableView exposes its records
 * through a collection view whose filter shows only the record types enabled in its Filter flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;



namespace ForceManager
{
    /// <summary>
    /// One log line in a grid: its category for filtering, its running number and its text.
    /// </summary>
    public class LogRecordView
    {
        public LogRecordViewType Type { get; set; }

        public int Index { get; set; }
        
        public string Record { get; set; }
    }

    /// <summary>
    /// A log grid's records with a filtered view; only Capacity is serialized, since the other
    /// members are XmlIgnore.
    /// </summary>
    public class LogTableView
    {
        /// <summary>
        /// Number of empty records DataView.Read places in this table after loading.
        /// </summary>
        public int Capacity = 100;

        [XmlIgnore]
        public DataGrid dtgrd;

        [XmlIgnore]
        private LogViewFilter fltr = LogViewFilter.All;

        [XmlIgnore]
        public LogViewFilter Filter
        {
            get
            {
                return fltr;
            }
            set
            {
                // Any combination of defined flags is accepted; values with other bits reset to All.
                long mask = Enum.GetValues(typeof(LogViewFilter)).Cast<LogViewFilter>().Aggregate(0L, (m, f) => m | Convert.ToInt64(f));
                // If the defined flags were 1, 2, 4 and 8 the mask would be 15, so 6 would be
                // stored while 16 would reset the filter to All.
                if ((Convert.ToInt64(value) & ~mask) == 0)
                {
                    fltr = value;
                }
                else
                {
                    fltr = LogViewFilter.All;
                }

                // Refresh re-runs LogFilter on every record so the grid shows the new selection at
                // once.
                cvLog.Refresh();
            }
        }
        
        [XmlIgnore]
        public ObservableCollection<LogRecordView> LogRecordViewList = new ObservableCollection<LogRecordView>();

        [XmlIgnore]
        public ICollectionView cvLog;

        public LogTableView()
        {
            // The default view belongs to the collection, so grids bound to LogRecordViewList see
            // this same filtered view.
            cvLog = CollectionViewSource.GetDefaultView(LogRecordViewList);
            
            cvLog.Filter = LogFilter;
        }

        /// <summary>
        /// A record is shown only when Filter has the flag matching its type; objects that are not
        /// LogRecordView, and types with no matching flag, are hidden.
        /// </summary>
        private bool LogFilter(object obj)
        {
            LogRecordView logrcd = null;

            logrcd = obj as LogRecordView;
            if (null == logrcd)
            {
                return false;
            }

            if (Filter.HasFlag(LogViewFilter.Alarm) &&
                    (LogRecordViewType.Alarm == logrcd.Type))
            {
                return true;
            }

            if (Filter.HasFlag(LogViewFilter.Arming) &&
                    (LogRecordViewType.Arming == logrcd.Type))
            {
                return true;
            }

            if (Filter.HasFlag(LogViewFilter.Fail) &&
                    (LogRecordViewType.Fail == logrcd.Type))
            {
                return true;
            }

            if (Filter.HasFlag(LogViewFilter.General) &&
                    (LogRecordViewType.General == logrcd.Type))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Root of a view layout file: pages of tables, status tables and log tables. View and the
    /// three lists are written to XML, and DefaultValue is not.
    /// </summary>
    public class DataView
    {

        public string View = string.Empty;

        public List<PageView> PageViewList = new List<PageView>();
        public List<TableView> StatusTableViewList = new List<TableView>();
        public List<LogTableView> LogTableViewList = new List<LogTableView>();

        [XmlIgnore]
        public Object DefaultValue = null;

        public DataView()
        {

        }


        /// <summary>
        /// Searches pages, then tables, then rows, then cells, in order, and returns the display
        /// value of the first cell whose Identifier, Order and BitNumber all match. Status and log
        /// tables are not searched, and null means no match.
        /// </summary>
        public string GetCellValue(UInt16 ui16Identifier, byte bOrder, byte bBitNumber)
        {
            int index = 0;
            int i32Index1 = 0;
            int i32Index2 = 0;
            int k = 0;

            PageView pageview = null;
            TableView tableview = null;
            RowView rowview = null;


            for (i32Index1 = 0; i32Index1 < PageViewList.Count; i32Index1++)
            {
                pageview = PageViewList[i32Index1];
                for (i32Index2 = 0; i32Index2 < pageview.TableViewList.Count; i32Index2++)
                {
                    tableview = pageview.TableViewList[i32Index2];
                    for (k = 0; k < tableview.RowViewList.Count; k++)
                    {
                        rowview = tableview.RowViewList[k];
                        for (index = 0; index < rowview.CellMetadataList.Count; index++)
                        {
                            if ((ui16Identifier == rowview.CellMetadataList[index].Identifier) &&
                                (bOrder == rowview.CellMetadataList[index].Order) &&
                                (bBitNumber == rowview.CellMetadataList[index].BitNumber))
                            {
                                return rowview.CellValueList[index];
                            }
                        }
                    }
                }
            }

            return null;
        }


        public static DataView Read(string strVersionLine)
        {
            int i, j, k, l;

            string path = string.Empty;

            FileStream fs = null;
            XmlSerializer serializer = null;
            DataView dtvw = null;

            PageView pageview = null;
            TableView tableview = null;
            RowView rowview = null;

            i = 0;
            j = 0;
            k = 0;
            l = 0;

            try
            {
                // The file name comes from the compatibility list: the entry whose key equals the
                // version line's compatible key gives the base name, and ".view.xml" is appended.
                path = App.strAppDirectory + "\\" + ForceParameter.Compatibility.Read(App.strAppDirectory + "\\" + "ForceManagerCompatibility.xml").Find(c => c.Key == ForceParameter.VersionLine.CompatibleKey(strVersionLine)).Value + ".view.xml";

                serializer = new XmlSerializer(typeof(DataView));                
                using (fs = File.OpenRead(path))
                {
                    dtvw = (DataView)serializer.Deserialize(fs);
                }


                // Deserialization leaves CellValueList empty, so each cell gets its placeholder
                // from DefaultValueToView in metadata order, which keeps both lists aligned.
                for (i = 0; i < dtvw.PageViewList.Count; i++)
                {
                    pageview = dtvw.PageViewList[i];
                    for (j = 0; j < pageview.TableViewList.Count; j++)
                    {
                        tableview = pageview.TableViewList[j];
                        for (k = 0; k < tableview.RowViewList.Count; k++)
                        {
                            rowview = tableview.RowViewList[k];
                            for (l = 0; l < rowview.CellMetadataList.Count; l++)
                            {
                                rowview.CellValueList.Add(rowview.CellMetadataList[l].DefaultValueToView());
                            }
                        }
                    }
                }



                for (j = 0; j < dtvw.StatusTableViewList.Count; j++)
                {
                    tableview = dtvw.StatusTableViewList[j];
                    for (k = 0; k < tableview.RowViewList.Count; k++)
                    {
                        rowview = tableview.RowViewList[k];
                        for (l = 0; l < rowview.CellMetadataList.Count; l++)
                        {
                            rowview.CellValueList.Add(rowview.CellMetadataList[l].DefaultValueToView());
                        }
                    }
                }


                i = 0;
                j = 0;
                // Each log table gets Capacity empty General records, numbered across tables:
                // capacities 100 and 50 give 1 to 100 and 101 to 150.
                for (i = 0; i < dtvw.LogTableViewList.Count; i++)
                {
                    for (k = 1; k <= dtvw.LogTableViewList[i].Capacity; k++)
                    {
                        dtvw.LogTableViewList[i].LogRecordViewList.Add(new LogRecordView { Type = LogRecordViewType.General, Index = j + k, Record = string.Empty });
                    }
                    j += dtvw.LogTableViewList[i].Capacity;
                }


            }
            catch
            {
                // Any failure while finding, reading or filling the layout yields an empty
                // DataView instead of a partly filled one.
                dtvw = new DataView();
            }
            finally
            {
                fs = null;
                serializer = null;
            }

            return dtvw;
        }

        /// <summary>
        /// Writes the layout as model.modification.view.xml in strPath, or in the application
        /// directory when strPath is null or blank. File.Create replaces an existing file, and any
        /// exception returns false. Read finds its file through the compatibility list instead, so
        /// a written file is read back only when the list maps to that name.
        /// </summary>
        public static bool Write(DataView dtvw, string strVersionLine, string strPath = null)
        {
            string path = string.Empty;

            FileStream fs = null;
            XmlSerializer serializer = null;

            try
            {
                if (string.IsNullOrWhiteSpace(strPath))
                {
                    path = App.strAppDirectory + "\\" + ForceParameter.VersionLine.Model(strVersionLine) + "." + ForceParameter.VersionLine.Modification(strVersionLine) + ".view.xml";
                }
                else
                {
                    path = strPath + "\\" + ForceParameter.VersionLine.Model(strVersionLine) + "." + ForceParameter.VersionLine.Modification(strVersionLine) + ".view.xml";
                }

                serializer = new XmlSerializer(typeof(DataView));
                using (fs = File.Create(path))
                {
                    serializer.Serialize(fs, dtvw);
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                fs = null;
                serializer = null;
            }

            return true;
        }

    }
}
