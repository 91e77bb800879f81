using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// Lets the user pick one or more names from a list (shown by <see cref="UI.UC_ObjectListBox"/>).
    /// </summary>
    public class VmEntitySelector : VmContainerBase
    {
        // The list box's SelectionMode kept as its number, so that building the view model needs no WPF.
        private int _selectionMode = (int)SelectionMode.Single;
        private ICommand _select;

        public VmEntitySelector()
        {
        }

        public VmEntitySelector(string appName, string commandName, List<string> entityNames, string itemIconPath)
            : this(appName, commandName, string.Empty, entityNames, false, itemIconPath)
        {
        }

        public VmEntitySelector(string appName, string commandName, string prompt, List<string> entityNames, bool multipleSelection, string itemIconPath)
        {
            WindowTitle = appName + " | " + commandName;
            CommandName = commandName;
            Prompt = prompt;
            HelpVisibility = false;
            _selectionMode = multipleSelection ? (int)SelectionMode.Extended : (int)SelectionMode.Single;
            foreach (string name in entityNames)
            {
                ListItems.Add(new ListItem(name, itemIconPath, string.Empty));
            }
        }

        public string Prompt { get; set; }

        public ObservableCollection<ListItem> ListItems { get; } = new ObservableCollection<ListItem>();

        /// <summary>
        /// The picked items, in the order they were picked (kept by the list box's view).
        /// </summary>
        public ObservableCollection<ListItem> SelectedItems { get; } = new ObservableCollection<ListItem>();

        public SelectionMode MultipleSelection
        {
            get => (SelectionMode)_selectionMode;
            set { _selectionMode = (int)value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The first picked name, or an empty string when nothing is picked.
        /// </summary>
        public string SelectedEntityName => SelectedItems.Count > 0 ? SelectedItems[0].Text : string.Empty;

        public List<string> SelectedEntityNames => SelectedItems.Select(item => item.Text).ToList();

        /// <summary>
        /// Apply: closes the window (the command parameter) with a true result.
        /// </summary>
        public ICommand CommandSelect => _select ?? (_select = new RelayCommand(x =>
        {
            if (x is Window window)
            {
                window.DialogResult = true;
            }
        }));
    }
}
