using PipeNetworkTools.UI.ViewModels;
using LorroRen.Interfaces.Labels;
using System.Windows.Controls;
using System.Windows.Data;


namespace PipeNetworkTools.UI.Views
{
    public partial class UcExpressionEditor : UserControl
    {
        public UcExpressionEditor()
        {
            this.InitializeComponent();
            this.BuildMenuItems();
        }

        public UcExpressionEditor(VmExpressionEditor vm)
        {
            this.InitializeComponent();
            // DataContext must be set before BuildMenuItems, which reads the view model from it.
            this.DataContext = vm;
            this.BuildMenuItems();
        }

        /// <summary>
        /// Used to populate the values in the Expression editor menus at runtime
        /// </summary>
        private void BuildMenuItems()
        {
            // The parameterless constructor has no DataContext yet, so it returns here with both
            // menus left empty. Only the constructor taking a view model fills them.
            VmExpressionEditor vmFuEd = this.DataContext as VmExpressionEditor;
            if (vmFuEd == null)
            {
                return;
            }
            // Get reference to the expressionview menu listboxes
            ContextMenu cm_functions = this.FindName("cmFunctions") as ContextMenu;
            ContextMenu cm_properties = this.FindName("cmProperties") as ContextMenu;
            TextBox previewTextBoxRef = this.FindName("ExpressionPreviewBox") as TextBox;
            // Add Functions to the list 'Functions' which is a collection of strings in the ViewModel, each one gets the header of the string and the
            // correct command for the button click event assigned to it.  It also assigns to each menuitem a multibinding --> since we need two references to
            // correctly perform the insert text function
            // --> The Method is associated as the click event method only not a handler for the click events of each menuitem in turn.
            foreach (string s in vmFuEd.Functions)
            {
                MenuItem mi_function = new MenuItem();
                mi_function.Header = s;
                mi_function.Command = vmFuEd.ClickFunctionButton;
                MultiBinding mBind = new System.Windows.Data.MultiBinding();
                // The multibinding is stored as the command parameter itself, not bound, so the
                // command receives the MultiBinding object and must read the header and the text
                // box from its two child bindings in this order.
                Binding srcMenuTxtBinding = new System.Windows.Data.Binding { Source = mi_function.Header };
                Binding prevTextBoxBinding = new System.Windows.Data.Binding { Source = previewTextBoxRef };
                mBind.Bindings.Add(srcMenuTxtBinding);
                mBind.Bindings.Add(prevTextBoxBinding);
                mi_function.CommandParameter = mBind;
                // add to 'functions' contextmenu control Item@cb
                cm_functions.Items.Add(mi_function);
            }

            // Add Properties to the list 'Properties' which is a collection of type IProperty found in LorroRen.Interfaces.Labels
            foreach (IProperty iprop in vmFuEd.Properties)
            {
                MenuItem mi_property = new MenuItem();
                mi_property.Header = iprop.Name;
                mi_property.Command = vmFuEd.ClickPropertyButton;
                MultiBinding mBind = new System.Windows.Data.MultiBinding();
                Binding srcMenuTxtBinding = new System.Windows.Data.Binding { Source = mi_property.Header };
                Binding prevTextBoxBinding = new System.Windows.Data.Binding { Source = previewTextBoxRef };
                mBind.Bindings.Add(srcMenuTxtBinding);
                mBind.Bindings.Add(prevTextBoxBinding);
                mi_property.CommandParameter = mBind;
                cm_properties.Items.Add(mi_property);
            }
        }

        /// <summary>
        /// Moves the caret only when the text change came from a menu insert, so the view model's
        /// ButtonPressed flag must be set before the text is changed. The flag is cleared here so
        /// ordinary typing keeps the caret where the user put it.
        /// </summary>
        private void ExpressionPreviewBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Without a view model as DataContext, text changes never move the caret.
            VmExpressionEditor vmFuEd = this.DataContext as VmExpressionEditor;
            if (vmFuEd != null && vmFuEd.ButtonPressed)
            {
                TextBox txtBoxRef = (TextBox)sender;
                if (txtBoxRef != null)
                {
                    // The view model supplies the position. Setting it after the text update keeps
                    // it from being reset by the new text.
                    txtBoxRef.CaretIndex = vmFuEd.CursorLocationInPreviewBox;
                    vmFuEd.ButtonPressed = false;
                }
            }
        }
    }
}
