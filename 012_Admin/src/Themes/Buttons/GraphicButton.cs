/*
 * Button with an added IconTemplate dependency property that holds a ControlTemplate and is null
 * by default.
 */
using System.Windows;
using System.Windows.Controls;

namespace Admin.Themes.Buttons
{
    public class GraphicButton : Button
    {
        public static readonly DependencyProperty IconTemplateProperty = DependencyProperty.Register("IconTemplate",
            typeof(ControlTemplate), typeof(GraphicButton), new PropertyMetadata(default(ControlTemplate)));

        static GraphicButton()
        {
            // Points the default style key at GraphicButton, so WPF applies the theme style keyed
            // by this type instead of Button's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GraphicButton),
                new FrameworkPropertyMetadata(typeof(GraphicButton)));
        }

        public ControlTemplate IconTemplate
        {
            get { return (ControlTemplate)GetValue(IconTemplateProperty); }
            set { SetValue(IconTemplateProperty, value); }
        }
    }
}
