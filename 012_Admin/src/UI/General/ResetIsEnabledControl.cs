/*
 * Replaces WPF's IsEnabled coercion with one that returns the value unchanged. The control and its
 * content therefore stay enabled even inside a disabled ancestor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Admin.UI.General
{
    public class ResetIsEnabledControl : ContentControl
    {
        static ResetIsEnabledControl()
        {
            IsEnabledProperty.OverrideMetadata(typeof(ResetIsEnabledControl), new UIPropertyMetadata(true, (_, __) => { }, (_, x) => x));
        }
    }
}
