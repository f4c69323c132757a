/*
 * Provides resource key names as strings equal to their property names.
 */
namespace Admin.Themes.Svg
{
    public static class IconKeys
    {
        public static string CopyIconTemplate => nameof(CopyIconTemplate);
    }
}
