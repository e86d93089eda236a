/*
 * Extends the template column so that each display and editing element it creates has its content
 * bound to a row-item path given as text.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace ForceManager
{
    public class DataGridBoundTemplateColumn : DataGridTemplateColumn
    {
        /// <summary>
        /// Path relative to the row item; it is read again each time a cell element is generated.
        /// </summary>
        public string BindingString { get; set; }

        protected override System.Windows.FrameworkElement GenerateEditingElement(DataGridCell cell, object item)
        {
            System.Windows.FrameworkElement result = base.GenerateEditingElement(cell, item);
            result.SetBinding(ContentPresenter.ContentProperty, new Binding(BindingString));
            return result;
        }

        protected override System.Windows.FrameworkElement GenerateElement(DataGridCell cell, object item)
        {
            System.Windows.FrameworkElement result = base.GenerateElement(cell, item);
            result.SetBinding(ContentPresenter.ContentProperty, new Binding(BindingString));
            return result;
        }
    }
}
