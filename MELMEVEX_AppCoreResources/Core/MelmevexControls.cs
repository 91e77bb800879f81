/*
 * Control types for the product's styles: a button and a tab control that add no members to their
 * bases, and a tab item with two image properties. The image properties are registered as
 * dependency properties, so XAML can set and bind them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MELMEVEX_AppCoreResources.Core
{
    public class MelmevexControlButton : Button
    {
    }

    public class MelmevexTabControl : TabControl
    {
    }

    /// <summary>
    /// A tab with one icon for the selected state and one for the others.
    /// </summary>
    public class MelmevexTabItem : TabItem
    {
        /// <summary>
        /// Registered without default metadata, so an icon left unset reads as null.
        /// </summary>
        public static readonly DependencyProperty IconActiveProperty =
            DependencyProperty.Register(nameof(IconActive), typeof(ImageSource), typeof(MelmevexTabItem));

        public static readonly DependencyProperty IconInactiveProperty =
            DependencyProperty.Register(nameof(IconInactive), typeof(ImageSource), typeof(MelmevexTabItem));

        public ImageSource IconActive
        {
            get => (ImageSource)GetValue(IconActiveProperty);
            set => SetValue(IconActiveProperty, value);
        }

        public ImageSource IconInactive
        {
            get => (ImageSource)GetValue(IconInactiveProperty);
            set => SetValue(IconInactiveProperty, value);
        }
    }
}
