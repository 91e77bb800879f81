/*
 * Keeps a container window's frame state in plain fields. Each one is exposed through a property
 * whose setter calls Change, which stores the value and raises PropertyChanged only when the value
 * differs. The constructor calls SetDefaults, so every view model starts with the same size and
 * button state before a derived constructor adjusts it. TriggerChanged lets outside code raise
 * PropertyChanged for any name it chooses.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MELMEVEX_AppCoreResources.Localization;

namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// Base of the view models shown in <see cref="UI.Dlg_Container"/>: the window's title, size and
    /// icons, the command header, the menu buttons and the Previous/Next/Apply/Cancel buttons. It uses
    /// no WPF type, so a view model can be built where WPF is missing.
    /// </summary>
    public class VmContainerBase : INotifyPropertyChanged
    {
        /// <summary>
        /// SetDefaults gives none of these texts a value, so they stay null until a caller sets
        /// them.
        /// </summary>
        private string _windowTitle, _windowIconPath, _commandName, _commandIconPath, _activeIconPath, _inactiveIconPath;
        /// <summary>
        /// SetDefaults gives 600 by 500 with a minimum of 400 by 300; nothing here keeps the size
        /// at or above the minimum.
        /// </summary>
        private int _windowWidth, _windowHeight, _windowMinWidth, _windowMinHeight;
        private string _buttonApplyText, _buttonCancelText, _menuButton1Text, _menuButton2Text, _menuButton3Text;
        /// <summary>
        /// Next and Previous start disabled as well as hidden, because SetDefaults enables only
        /// Apply and Cancel.
        /// </summary>
        private bool _buttonApplyIsEnabled, _buttonCancelIsEnabled, _buttonNextIsEnabled, _buttonPreviousIsEnabled;
        private bool _hideButtonNext, _hideButtonPrevious, _hideButtonCancel, _helpVisibility, _menuVisibility;
        private bool _isSecondaryDlg, _isTopLevelWindow;
        private ICommand _menuButton1Click, _menuButton2Click, _menuButton3Click;
        private SoftwareDefinition _softwareDefinition;

        public VmContainerBase()
        {
            // SetDefaults runs before any derived constructor body, so a derived class replaces
            // these defaults in its own constructor. A derived override of OnPropertyChanged
            // already runs here, before that class's own fields are set.
            SetDefaults();
        }

        /// <summary>
        /// Change takes the property's name from CallerMemberName, so a renamed property still
        /// raises its own name.
        /// </summary>
        public string WindowTitle { get => _windowTitle; set => Change(ref _windowTitle, value); }
        public string WindowIconPath { get => _windowIconPath; set => Change(ref _windowIconPath, value); }
        public int WindowWidth { get => _windowWidth; set => Change(ref _windowWidth, value); }
        public int WindowHeight { get => _windowHeight; set => Change(ref _windowHeight, value); }
        public int WindowMinWidth { get => _windowMinWidth; set => Change(ref _windowMinWidth, value); }
        public int WindowMinHeight { get => _windowMinHeight; set => Change(ref _windowMinHeight, value); }
        public string CommandName { get => _commandName; set => Change(ref _commandName, value); }
        public string CommandIconPath { get => _commandIconPath; set => Change(ref _commandIconPath, value); }
        public string ActiveIconPath { get => _activeIconPath; set => Change(ref _activeIconPath, value); }
        public string InactiveIconPath { get => _inactiveIconPath; set => Change(ref _inactiveIconPath, value); }
        public string ButtonApplyText { get => _buttonApplyText; set => Change(ref _buttonApplyText, value); }
        public string ButtonCancelText { get => _buttonCancelText; set => Change(ref _buttonCancelText, value); }
        public bool ButtonApplyIsEnabled { get => _buttonApplyIsEnabled; set => Change(ref _buttonApplyIsEnabled, value); }
        public bool ButtonCancelIsEnabled { get => _buttonCancelIsEnabled; set => Change(ref _buttonCancelIsEnabled, value); }
        public bool ButtonNextIsEnabled { get => _buttonNextIsEnabled; set => Change(ref _buttonNextIsEnabled, value); }
        public bool ButtonPreviousIsEnabled { get => _buttonPreviousIsEnabled; set => Change(ref _buttonPreviousIsEnabled, value); }
        public bool HideButtonNext { get => _hideButtonNext; set => Change(ref _hideButtonNext, value); }
        public bool HideButtonPrevious { get => _hideButtonPrevious; set => Change(ref _hideButtonPrevious, value); }
        public bool HideButtonCancel { get => _hideButtonCancel; set => Change(ref _hideButtonCancel, value); }
        public bool HelpVisibility { get => _helpVisibility; set => Change(ref _helpVisibility, value); }
        public bool MenuVisibility { get => _menuVisibility; set => Change(ref _menuVisibility, value); }
        public string MenuButton1Text { get => _menuButton1Text; set => Change(ref _menuButton1Text, value); }
        public string MenuButton2Text { get => _menuButton2Text; set => Change(ref _menuButton2Text, value); }
        public string MenuButton3Text { get => _menuButton3Text; set => Change(ref _menuButton3Text, value); }
        public ICommand MenuButton1Click { get => _menuButton1Click; set => Change(ref _menuButton1Click, value); }
        public ICommand MenuButton2Click { get => _menuButton2Click; set => Change(ref _menuButton2Click, value); }
        public ICommand MenuButton3Click { get => _menuButton3Click; set => Change(ref _menuButton3Click, value); }

        /// <summary>
        /// True for a dialog opened from another dialog.
        /// </summary>
        public bool IsSecondaryDlg { get => _isSecondaryDlg; set => Change(ref _isSecondaryDlg, value); }

        /// <summary>
        /// True while the view model is the data of its own window (set by <see cref="UI.Dlg_Container"/>),
        /// false while its view sits in a palette.
        /// </summary>
        public bool IsTopLevelWindow { get => _isTopLevelWindow; set => Change(ref _isTopLevelWindow, value); }

        /// <summary>
        /// SoftwareDefinition does not override Equals, so Change compares references: setting the
        /// same instance again raises nothing.
        /// </summary>
        public SoftwareDefinition SoftwareDefinition { get => _softwareDefinition; set => Change(ref _softwareDefinition, value); }

        /// <summary>
        /// Window size, Apply and Cancel buttons on, Previous/Next hidden, help shown, menu hidden.
        /// </summary>
        public void SetDefaults()
        {
            WindowWidth = 600;
            WindowHeight = 500;
            WindowMinWidth = 400;
            WindowMinHeight = 300;
            // The texts are read from Translation once, when SetDefaults runs, and are not read
            // again afterwards.
            ButtonApplyText = Translation.Label_Apply;
            ButtonCancelText = Translation.Label_Cancel;
            ButtonApplyIsEnabled = true;
            ButtonCancelIsEnabled = true;
            HideButtonNext = true;
            HideButtonPrevious = true;
            HelpVisibility = true;
            MenuVisibility = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Without a name, the caller's member name is used. The null-conditional call does nothing
        /// while no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises a change that no setter reports, such as a computed property. The name is not
        /// checked against any property.
        /// </summary>
        public void TriggerChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        private void Change<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses the type's default comparer. Setting an int to 600 twice raises one event, and
            // a string equal by value raises none.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            // The field is written before the event is raised, so handlers that read the property
            // already see the new value.
            OnPropertyChanged(propertyName);
        }
    }
}
