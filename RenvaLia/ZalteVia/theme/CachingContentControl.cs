using ZalteVia.ViewModels.Settings.Templates;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ZalteVia.theme
{
    /// <summary>
    /// Content control that keeps the view built from the implicit data template of each content,
    /// so showing the same view model again reuses its view. The cache is shared by all instances.
    /// </summary>
    public class CachingContentControl : ContentControl
    {
        private static readonly Dictionary<object, UIElement> Cache = new Dictionary<object, UIElement>();

        public static void ClearAllCaches()
        {
            Cache.Clear();
        }

        public static void RemoveFromCache(VmTemplateBase template)
        {
            if (template != null) Cache.Remove(template);
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (newContent == null || newContent is UIElement) return;

            if (!Cache.TryGetValue(newContent, out UIElement view))
            {
                if (!(TryFindResource(new DataTemplateKey(newContent.GetType())) is DataTemplate template)) return;
                var element = (FrameworkElement)template.LoadContent();
                element.DataContext = newContent;
                Cache[newContent] = view = element;
            }
            // SetCurrentValue keeps the Content binding, so the next view model still arrives here.
            SetCurrentValue(ContentProperty, view);
        }
    }
}
