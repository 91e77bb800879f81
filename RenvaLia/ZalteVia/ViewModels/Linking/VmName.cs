namespace ZalteVia.ViewModels.Linking
{
    using System;
    using System.Windows.Input;
    using PipeNetworkTools.Graphics;
    using MELMEVEX_AppCoreResources.Core;
    using SCSettings;

    /// <summary>
    /// Defines the <see cref="VmName" />.
    /// </summary>
    public class VmName : BaseViewModel
    {
        /// <summary>
        /// Defines the _name.
        /// </summary>
        private string _name;

        /// <summary>
        /// Defines the _completionCallback.
        /// </summary>
        private readonly Action<NameEditResult> _completionCallback;

        /// <summary>
        /// Defines the _okName.
        /// </summary>
        public ICommand _okName;

        /// <summary>
        /// Defines the _cancelName.
        /// </summary>
        public ICommand _cancelName;

        public VmName(string name, Action<NameEditResult> completionCallback) : base(Icons.Name)
        {
            _name = name;
            _completionCallback = completionCallback;
        }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// Gets the OkName.
        /// </summary>
        public ICommand OkName
        {
            get
            {
                // Built lazily on first access and reused after that, so a binding always gets the
                // same command instance.
                return _okName ??= new RelayCommand(
                x => OnOkName());
            }
        }

        /// <summary>
        /// The OnOkName.
        /// </summary>
        public void OnOkName()
        {
            // Name is passed on as typed: it can be null or empty and is not checked here.
            NameEditResult name = new NameEditResult() { WasCancelled = false, Name = Name };
            // The callback is readonly and set at construction; it decides what happens with the
            // result, including closing the editor.
            _completionCallback(name);
        }

        /// <summary>
        /// Gets the CancelName.
        /// </summary>
        public ICommand CancelName
        {
            get
            {
                return _cancelName ??= new RelayCommand(
                x => OnCancelName());
            }
        }

        /// <summary>
        /// The OnCancelName.
        /// </summary>
        public void OnCancelName()
        {
            // A cancel always reports an empty name, so callers must check WasCancelled before
            // using Name.
            NameEditResult name = new NameEditResult() { WasCancelled = true, Name = string.Empty };
            _completionCallback(name);
        }
    }

    /// <summary>
    /// Defines the <see cref="NameEditResult" />.
    /// </summary>
    public class NameEditResult
    {
        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether WasCancelled.
        /// </summary>
        public bool WasCancelled { get; set; } = true;
    }
}
