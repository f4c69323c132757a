// Stand-in for the maker's Axis.UI library: the validation rule contract of the Mvvm view-model base, written from its callers.
namespace Axis.UI.Mvvm.Validation
{
    public interface IValidator
    {
        /// <summary>
        /// Returns null when the value is valid, otherwise the message to show.
        /// </summary>
        string Validate(object value);
    }
}
