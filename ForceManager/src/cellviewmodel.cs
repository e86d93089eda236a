/*
 * Describes how each parameter cell of a data grid is shown and edited, and converts between
 * stored parameter strings and the text a user sees. CellMetadata holds one cell's type, default,
 * selector resource name and its Identifier, Order and BitNumber. RowView pairs a list of these
 * with a list of display values at the same indexes. DefaultValueToView gives the placeholder for
 * a cell without data, ParamToView turns a stored string into display text and falls back to that
 * placeholder, and ViewToParam turns edited text back into a stored string.
 * CellDataTemplateSelector picks the grid cell template from the cell's type and whether it is
 * viewed or edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;


namespace ForceManager
{
    /// <summary>
    /// Chooses a grid cell's view or editing template from the metadata of one column of the row
    /// being shown.
    /// </summary>
    public class CellDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Index into RowView.CellMetadataList for the column this selector serves.
        /// </summary>
        public int Column = -1;

        private CellTemplateSelectorType Type;

        public CellDataTemplateSelector(int i32Col, CellTemplateSelectorType cstType)
        {
            Column = i32Col;
            Type = cstType;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            string strTemplateKey = string.Empty;

            RowView rvCell = item as RowView;

            // Items that are not rows get the plain text templates.
            if (rvCell == null)
            {
                switch (Type)
                {
                    case CellTemplateSelectorType.View:
                        strTemplateKey = "ParamDataGridTextCellTamplate";
                        break;
                    case CellTemplateSelectorType.Editing:
                        strTemplateKey = "ParamDataGridTextCellEditingTamplate";
                        break;
                }

                // FindResource throws when no resource has the key, so each key here must exist
                // under exactly this spelling in the application resources.
                return (DataTemplate)(Application.Current as App).FindResource(strTemplateKey);
            }


            // Text, IP address and every type without its own case share the text templates;
            // Selector, Time, Date, Flag and Status each have their own pair.
            switch (rvCell.CellMetadataList[Column].Type)
            {
                case CellViewType.Text:
                case CellViewType.IPAddress:
                    switch (Type)
                    {
                        case CellTemplateSelectorType.View:
                            strTemplateKey = "ParamDataGridTextCellTamplate";
                            break;
                        case CellTemplateSelectorType.Editing:
                            strTemplateKey = "ParamDataGridTextCellEditingTamplate";
                            break;
                    }
                    break;
                case CellViewType.Selector:
                    switch (Type)
                    {
                        case CellTemplateSelectorType.View:
                            strTemplateKey = "ParamDataGridSelectorCellTamplate";
                            break;
                        case CellTemplateSelectorType.Editing:
                            strTemplateKey = "ParamDataGridSelectorCellEditingTamplate";
                            break;
                    }
                    break;
                case CellViewType.Time:
                    switch (Type)
                    {
                        case CellTemplateSelectorType.View:
                            strTemplateKey = "ParamDataGridTimeCellTamplate";
                            break;
                        case CellTemplateSelectorType.Editing:
                            strTemplateKey = "ParamDataGridTimeCellEditingTamplate";
                            break;
                    }
                    break;
                case CellViewType.Date:
                    switch (Type)
                    {
                        case CellTemplateSelectorType.View:
                            strTemplateKey = "ParamDataGridDateCellTamplate";
                            break;
                        case CellTemplateSelectorType.Editing:
                            strTemplateKey = "ParamDataGridDateCellEditingTamplate";
                            break;
                    }
                    break;

                case CellViewType.Flag:
                    switch (Type)
                    {
                        case CellTemplateSelectorType.View:
                            strTemplateKey = "ParamDataGridFlagCellTamplate";
                            break;
                        case CellTemplateSelectorType.Editing:
                            strTemplateKey = "ParamDataGridFlagCellEditingTamplate";
                            break;
                    }
                    break;

                case CellViewType.Status:
                    switch (Type)
                    {
                        case CellTemplateSelectorType.View:
                            strTemplateKey = "ParamDataGridStatusCellTamplate";
                            break;
                        case CellTemplateSelectorType.Editing:
                            strTemplateKey = "ParamDataGridStatusCellEditingTamplate";
                            break;
                    }
                    break;

                default:
                    switch (Type)
                    {
                        case CellTemplateSelectorType.View:
                            strTemplateKey = "ParamDataGridTextCellTamplate";
                            break;
                        case CellTemplateSelectorType.Editing:
                            strTemplateKey = "ParamDataGridTextCellEditingTamplate";
                            break;
                    }
                    break;
            }

            return (DataTemplate)(Application.Current as App).FindResource(strTemplateKey);
        }
    }


    /// <summary>
    /// Describes one cell: how its value is shown and converted, its default, and the Identifier,
    /// Order and BitNumber that DataView.GetCellValue matches to find it.
    /// </summary>
    public class CellMetadata
    {
        public CellViewType Type = CellViewType.Text;

        /// <summary>
        /// Name of an application resource holding a string array; a Selector cell's stored value
        /// is a 1-based index into that array.
        /// </summary>
        public string SelectorList = string.Empty;

        public bool IsReadOnly = true;

        /// <summary>
        /// When set, Order is appended to the default text, so repeated cells read as a label
        /// followed by 1, 2 and so on.
        /// </summary>
        public bool IsNumberedByOrder = false;

        public string DefaultValue = string.Empty;

        public UInt16 Identifier = 0;

        /// <summary>
        /// Position among cells sharing an Identifier, and the number appended when
        /// IsNumberedByOrder is set.
        /// </summary>
        public byte Order = 0;

        /// <summary>
        /// Bit position of this cell's flag inside a binary string value, counted from the
        /// rightmost character; used by Flag and Status cells.
        /// </summary>
        public byte BitNumber = 0;

        /// <summary>
        /// Header text is the string resource named by DefaultValue, with Order appended in decimal
        /// when IsNumberedByOrder is set; an empty default gives an empty header.
        /// </summary>
        public string HeaderDefaultValueToView()
        {
            if (string.IsNullOrEmpty(DefaultValue))
            {
                return string.Empty;
            }

            if (IsNumberedByOrder)
            {
                return (Application.Current as App).FindStringResource(DefaultValue) + " " + Order.ToString("d");
            }

            return (Application.Current as App).FindStringResource(DefaultValue);
        }

        /// <summary>
        /// Placeholder shown when a cell has no valid value; ParamToView falls back to it, and
        /// DataView.Read fills every new row with it.
        /// </summary>
        public string DefaultValueToView()
        {
            Int32 i32Index = 0;
            string[] strSelectorList = null;

            switch (Type)
            {
                case CellViewType.Text:

                    // Numbered text with no resource name shows the bare order, e.g. "3".
                    if (IsNumberedByOrder)
                    {
                        if (string.IsNullOrEmpty(DefaultValue))
                        {
                            return Order.ToString();
                        }

                        return (Application.Current as App).FindStringResource(DefaultValue) + " " + Order.ToString();
                    }

		            if (string.IsNullOrEmpty(DefaultValue))
            	    {
                        return "--";
                    }

                    return (Application.Current as App).FindStringResource(DefaultValue);

                case CellViewType.DecNumber:
                case CellViewType.HexNumber:
                case CellViewType.PhoneNumber:
                case CellViewType.ByteArray:

					// These types show a non-empty default as written, without a resource lookup.
					if (!string.IsNullOrEmpty(DefaultValue))
            	    {
               	        return DefaultValue;
                    }

                    return "--";

                case CellViewType.ESN:

                    if (!string.IsNullOrEmpty(DefaultValue))
                    {
                        return DefaultValue;
                    }

                    return "00000000";

                case CellViewType.Code:

					// A code default is never shown; it is masked when present.
					if (!string.IsNullOrEmpty(DefaultValue))
            	    {
               	        return "******";
                    }

                    return "--";

                case CellViewType.EncryptionKey:

                    return "******";

                case CellViewType.Selector:

                    // DefaultValue is a 1-based index: "2" on a list {a, b, c} shows "b", while
                    // "0", "4" or non-numeric text shows "--".
                    if (!Int32.TryParse(DefaultValue, out i32Index))
                    {
                        return "--";
                    }

                    // A missing resource, or one that is not a string array, makes FindResource or
                    // the cast throw, and the cell shows "--".
                    try
                    {
                        strSelectorList = (string[])(Application.Current as App).FindResource(SelectorList);
                    }
                    catch
                    {
                        return "--";
                    }

                    if ((null == strSelectorList) ||
                        (0 == strSelectorList.Length) ||
                        (i32Index > strSelectorList.Length) ||
                        (1 > i32Index))
                    {
                        return "--";
                    }

                    return strSelectorList[i32Index - 1];

                case CellViewType.Time:
                case CellViewType.Date:
                case CellViewType.IPAddress:

                    if (!string.IsNullOrEmpty(DefaultValue))
            	    {
               	        return DefaultValue;
                    }

                    // Each of these types has its own empty pattern in the shape of the field.
                    switch(Type)
                    {
                        case CellViewType.Time:
                            return "--:--";

                        case CellViewType.Date:
                            return "--/--";

                        case CellViewType.IPAddress:
                            return "---.---.---.---";
                    }

                    return "--";

                case CellViewType.Flag:
                case CellViewType.Status:

                    // Only the exact text "True" keeps its value; anything else, including
                    // lower-case "true", shows "False".
                    if (DefaultValue.Equals(true.ToString()))
            	    {
               	        return DefaultValue;
                    }

                    return false.ToString();

                //all that ends in empty type
	            default:

                    if (IsNumberedByOrder)
                    {
                        if (string.IsNullOrEmpty(DefaultValue))
                        {
                            return Order.ToString();
                        }

                        return (Application.Current as App).FindStringResource(DefaultValue) + " " + Order.ToString();
                    }

		            if (string.IsNullOrEmpty(DefaultValue))
            	    {
                        return string.Empty;
                    }

                    return (Application.Current as App).FindStringResource(DefaultValue);
        	}
        }

        /// <summary>
        /// Turns a stored parameter string into grid text: a valid value passes through mostly
        /// unchanged, and an invalid or empty one shows DefaultValueToView().
        /// </summary>
        public string ParamToView(string strParam)
        {
            bool bResult = false;
            Int64 i64Param = 0;
            char[] charResult;
            string[] strSelectorList = null;

            switch (Type)
            {
                case CellViewType.DecNumber:

                    // Valid decimal text is returned as given, not reformatted, so "007" stays
                    // "007".
                    if (!Int64.TryParse(strParam, out i64Param))
                    {
                        return DefaultValueToView();
                    }

                    return strParam;

                case CellViewType.HexNumber:
                case CellViewType.ESN:

                    // The HexNumber style takes hex digits without a "0x" prefix, so "1A2B" passes
                    // and "0x1A" falls back to the default.
                    if (!Int64.TryParse(strParam, System.Globalization.NumberStyles.HexNumber, null, out i64Param))
                    {
                        return DefaultValueToView();
                    }

                    return strParam;

                case CellViewType.PhoneNumber:

                    if (!string.IsNullOrEmpty(strParam))
                    {
                        // Allowed characters are digits, P, +, # and *; a single other character
                        // rejects the whole number.
                        if (strParam.All(c => ("0123456789P+#*").Contains(c)))
                        {
                            return strParam;
                        }
                    }

                    return DefaultValueToView();

                // An encryption key is always masked, whatever its value.
                case CellViewType.EncryptionKey:

					return "******";

                case CellViewType.Code:

					if (!string.IsNullOrEmpty(strParam))
            	    {
               	        return "******";
                    }

                    return DefaultValueToView();

                case CellViewType.Selector:

                    try
                    {
                        strSelectorList = (string[])(Application.Current as App).FindResource(SelectorList);
                    }
                    catch
                    {
                        return DefaultValueToView();
                    }

                    // A non-numeric value is accepted if it already matches a list entry, so
                    // display text passed back in shows unchanged.
                    if (!Int64.TryParse(strParam, out i64Param))
                    {
                        if (-1 == Array.IndexOf(strSelectorList, strParam))
                        {
                            return DefaultValueToView();
                        }

                        return strParam;
                    }


					// Numeric values are 1-based: 1 shows the first entry, and 0, negatives or
					// values past the end of the list show the default.
					if (string.IsNullOrEmpty(strParam) || 
                        (i64Param > strSelectorList.Length) ||
                        (1 > i64Param))
					{
                        return DefaultValueToView();
                    }

                    return strSelectorList[i64Param - 1];

                case CellViewType.Time:
                case CellViewType.Date:
                case CellViewType.IPAddress:

                    if (!string.IsNullOrEmpty(strParam))
                    {
                        return strParam;
                    }

                    return DefaultValueToView();

                case CellViewType.Flag:

					if (string.IsNullOrEmpty(strParam))
					{
                        return DefaultValueToView();
                    }

					// A string of only 0 and 1 that is longer than BitNumber is read as a bit
					// field whose last character is bit 0. With "0100" and BitNumber 2, the
					// reversed array is "0010" and index 2 holds '1', so the result is "True".
					if (strParam.All(c => ("01").Contains(c)) && strParam.Length > BitNumber)
					{
                        charResult = strParam.ToCharArray();
                        Array.Reverse(charResult);

            	        if (!charResult[BitNumber].Equals('1'))
            		    {
            			    return false.ToString();
                        }

                        return true.ToString();
                    }

            		// Otherwise the value must be a bool literal; bool.TryParse ignores case, so
            		// "true" shows "True", while a bit string too short for BitNumber falls to the
            		// default.
            		if (!bool.TryParse(strParam, out bResult))
            		{
                        return DefaultValueToView();
                    }


                    if (false == bResult)
                    {
                        return false.ToString();
                    }

                    return true.ToString();

                case CellViewType.Status:

					if (string.IsNullOrEmpty(strParam))
            	    {
                        return DefaultValueToView();
                    }

            		// Status cells follow the same bit-field and bool rules as Flag cells.
            		if (strParam.All(c => ("01").Contains(c)) && (strParam.Length > BitNumber))
            		{
                        charResult = strParam.ToCharArray();
                        Array.Reverse(charResult);

            	        if (!charResult[BitNumber].Equals('1'))
            		    {
            			    return false.ToString();
                        }

                        return true.ToString();
                    }

            		if (!bool.TryParse(strParam, out bResult))
            		{
                        return DefaultValueToView();
                    }


                    if (false == bResult)
                    {
                        return false.ToString();
                    }

                    return true.ToString();

                //all that ends in empty, text or byte array type
	            default:

					// Text, byte arrays and other types show any non-empty value as it is.
					if (!string.IsNullOrEmpty(strParam))
            	    {
               	        return strParam;
                    }

                    return DefaultValueToView();
            }
        }


        /// <summary>
        /// Turns edited text back into the stored parameter string. strParam is the value stored
        /// before the edit; it is needed where the view masks the value or covers only part of it.
        /// Types without a case, Status among them, return an empty string.
        /// </summary>
        public string ViewToParam(string strView, string strParam)
        {
            Int32 i32Index;
            bool bParam;
            char[] charParam;
            string[] strSelectorList = null;

            switch (Type)
            {
                case CellViewType.Text:
                case CellViewType.DecNumber:
                case CellViewType.HexNumber:
                case CellViewType.ESN:
                case CellViewType.PhoneNumber:
                case CellViewType.ByteArray:
                case CellViewType.Time:
                case CellViewType.Date:
                case CellViewType.IPAddress:

                    // These types store exactly what was typed, with no checks here.
                    return strView;

                case CellViewType.EncryptionKey:

                    // Text of only asterisks is the unedited mask, so the stored key is kept.
                    // Empty text also passes this test, since All is true for an empty string.
                    if (strView.All(c => ("*").Contains(c)))
                    {
                        if (!string.IsNullOrEmpty(strParam))
                        {
                            return strParam;
                        }

                        // With no stored key, this fixed literal is stored instead.
                        return "DEFAULT_ENCRYPTION_KEY_PLACEHOLDER";
                    }

                    return strView;

                case CellViewType.Code:

                    // A masked code keeps the stored value; any other text, empty text included,
                    // replaces it.
                    if (!string.IsNullOrEmpty(strView))
            	    {
						if (strView.All(c => ("*").Contains(c)))
						{
                            return strParam;
                        }
                    }

               	    return strView;

                case CellViewType.Selector:

                    try
                    {
                        strSelectorList = (string[])(Application.Current as App).FindResource(SelectorList);
                    }
                    catch
                    {
                        return string.Empty;
                    }

                    // Display text maps back to its 1-based position, so the second entry stores
                    // "2"; text not in the list stores an empty string.
                    i32Index = Array.IndexOf(strSelectorList, strView);
                    if (i32Index == -1)
                    {
                        return string.Empty;
                    }

                    return (1 + i32Index).ToString("d");

                case CellViewType.Flag:

                    if (null == strParam)
                    {
                        return string.Empty;
                    }

                    // A stored bool literal stays a bool literal.
                    if (bool.TryParse(strParam, out bParam))
                    {
                        // The new value comes from an exact comparison of the view with "True";
                        // any other text stores "False".
                        return strView.Equals("True") ? true.ToString() : false.ToString();
                    }

                    // A bit field too short to hold BitNumber cannot be updated and stores an
                    // empty string.
                    if (strParam.Length <= BitNumber)
                    {
                        return string.Empty;
                    }

                    charParam = strParam.ToCharArray();
                    // Only the character for BitNumber, counted from the right, changes: "0000"
                    // with BitNumber 1 and view "True" sets index 2, giving "0010".
                    charParam[charParam.Length - 1 - BitNumber] = strView.Equals("True") ? '1' : '0';
                        
                    return new string(charParam);

                default:
                
                    return string.Empty;
            }
        }

    }

    /// <summary>
    /// One grid row: CellMetadataList[i] describes the cell whose display text is CellValueList[i].
    /// The template selector and GetCellValue rely on both lists sharing indexes.
    /// </summary>
    public class RowView
    {
        /// <summary>
        /// Display values are left out of the XML, so they must be refilled after loading, as
        /// DataView.Read does with defaults.
        /// </summary>
        [XmlIgnore]
        public List<string> CellValueList { get; set; }

        public List<CellMetadata> CellMetadataList = new List<CellMetadata>();

        public RowView()
        {
            CellValueList = new List<string>();
        }
    }
}
