using System.ComponentModel;

namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// One entry of a list box or combo box: its text, the image shown beside it and a tool tip.
    /// </summary>
    public class ListItem : INotifyPropertyChanged
    {
        public ListItem()
        {
        }

        public ListItem(string text) : this(text, string.Empty, string.Empty)
        {
        }

        public ListItem(string text, string imageSource) : this(text, imageSource, string.Empty)
        {
        }

        public ListItem(string text, string imageSource, string altText)
        {
            Text = text;
            ImageSource = imageSource;
            AltText = altText;
        }

        /// <summary>
        /// A width or height of 0 leaves the image at its own size.
        /// </summary>
        public ListItem(string text, string imageSource, int width, int height, string altText) : this(text, imageSource, altText)
        {
            ImageWidth = width;
            ImageHeight = height;
        }

        public string Text { get; set; }

        public string ImageSource { get; set; }

        public string AltText { get; set; }

        public int ImageWidth { get; set; }

        public int ImageHeight { get; set; }

        public override string ToString() => Text;

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
