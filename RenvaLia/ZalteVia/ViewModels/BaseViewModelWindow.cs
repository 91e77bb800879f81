using System.Windows;

namespace ZalteVia.ViewModels
{
    /// <inheritdoc />
    /// <summary>
    /// Represents a <see cref="T:ZalteVia.ViewModels.BaseViewModel" /> that supports window type operations.
    /// </summary>
    public abstract class BaseViewModelWindow : BaseViewModel
    {
        protected BaseViewModelWindow(string imageSource) : base(imageSource)
        {
        }

        /// <summary>
        /// The window that shows this view model; null until a caller assigns it. Held as object so that
        /// the view models load where WPF cannot (the console host under Mono).
        /// </summary>
        public Window Window { get => (Window)window; set => window = value; }
        private object window;
    }
}
