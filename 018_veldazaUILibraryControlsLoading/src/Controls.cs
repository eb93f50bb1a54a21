using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace veldaza.UILibrary.Controls
{
    // The library's plain controls: each keeps its base control's look and behaviour.
    public class CustomerButton : Button { }

    public class CustomerTextBox : TextBox { }

    public class CustomerCheckBox : CheckBox { }

    public class CustomerListBox : ListBox { }

    public class CustomerComboBox : ComboBox { }

    public class CustomerDatePicker : DatePicker { }

    public class CustomerRadioButton : RadioButton { }

    public class CustomerToggleButton : ToggleButton { }

    /// <summary>
    /// A TreeView whose item containers, at every level, are CustomerTreeViewItem.
    /// </summary>
    public class CustomerTreeView : TreeView
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CustomerTreeViewItem();
        }
    }

    public class CustomerTreeViewItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CustomerTreeViewItem();
        }
    }
}
