using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Linq;
using System;

namespace DatabaseMaintenance
{
    /// <summary>
    /// Provides translation for enum that uses static strings from reasource files. This class is not threadsafe.
    /// </summary>
    /// <typeparam name="TResource">Resource to translate enum to.</typeparam>
    /// <typeparam name="TEnum">Enum.</typeparam>
    public class EnumTranslator<TResource, TEnum>
    {
        /// <summary>
        /// Maps resource property names to their string values; filled once in the constructor and
        /// never changed afterwards.
        /// </summary>
        private readonly Dictionary<string, string> strings;
        private readonly string resourcePrefix;

        /// <summary>
        /// Initialize a new instance of <see cref="EnumTranslator{TResource,TEnum}"/>.
        /// </summary>
        public EnumTranslator(string resourcePrefix = null)
        {
            // A null prefix becomes empty so GetResourceName can concatenate without a null check;
            // for example prefix "Step_" with value Locking looks up "Step_Locking".
            this.resourcePrefix = resourcePrefix ?? string.Empty;
            this.strings = new Dictionary<string, string>();
            // Only static string properties are read, including non-public ones as generated
            // resource classes have, so culture is fixed at construction time, not per Translate
            // call.
            foreach (var property in typeof(TResource).GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(property => property.PropertyType == typeof(string)))
            {
                strings.Add(property.Name, (string)property.GetValue(null));
            }
        }

        /// <summary>
        /// Translates the enum to a string that has been localized and formatted.
        /// </summary>
        /// <param name="progress">Enum.</param>
        /// <param name="parameters">Parameters to be used for formatting the string.</param>
        /// <returns>A localized string in the culture of the thread.</returns>
        public string Translate(TEnum progress, params object[] parameters)
        {
            // If GetFormat returns null, string.Format throws ArgumentNullException; a format
            // whose placeholders exceed the parameters throws FormatException.
            return string.Format(
                CultureInfo.CurrentCulture,
                GetFormat(progress),
                parameters);
        }

        /// <summary>
        /// Gets the format retrieved from the resource file that maps directly to an <typeparamref name="TEnum"/>.
        /// </summary>
        /// <param name="enumValue">Enum.</param>
        /// <returns>A string if there is a mapping for the <typeparamref name="TEnum"/> otherwise <c>null</c>.</returns>
        public string GetFormat(TEnum enumValue)
        {
            // A value with no matching resource returns null rather than throwing, so callers must
            // handle a missing format.
            var resourceName = GetResourceName(enumValue);
            if (!strings.ContainsKey(resourceName))
            {
                return null;
            }

            return strings[resourceName];
        }

        /// <summary>
        /// Gets the name of the corresponding resource for the <typeparamref name="TEnum"/>.
        /// </summary>
        /// <param name="enumValue">Enum.</param>
        /// <returns>The name of the resource.</returns>
        public string GetResourceName(TEnum enumValue)
        {
            // Enum.GetName returns null for a value that is not a defined member, so the name
            // collapses to the bare prefix.
            return resourcePrefix + Enum.GetName(typeof(TEnum), enumValue);
        }
    }
}
