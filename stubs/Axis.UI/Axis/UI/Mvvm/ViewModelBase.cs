// Stand-in for the maker's Axis.UI library: the Mvvm view-model base (property store, change notification over CommunityToolkit.Mvvm, validators), written from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Axis.UI.Mvvm.Validation;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Axis.UI.Mvvm
{
    public class ViewModelBase : ObservableObject, IViewModelBase, IDataErrorInfo
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<string, List<Tuple<Func<bool>, IValidator[]>>> validators =
            new Dictionary<string, List<Tuple<Func<bool>, IValidator[]>>>();

        public virtual void OnLoaded()
        {
        }

        public virtual Task OnLoadedAsync()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// True when every registered validator whose condition holds accepts its property's value.
        /// </summary>
        public bool IsValid => validators.Keys.All(name => GetError(name) == null);

        string IDataErrorInfo.Error => null;

        string IDataErrorInfo.this[string columnName] => GetError(columnName);

        protected T Get<T>([CallerMemberName] string propertyName = null)
        {
            return values.TryGetValue(propertyName, out var value) ? (T)value : default(T);
        }

        protected void Set<T>(T value, [CallerMemberName] string propertyName = null)
        {
            if (values.TryGetValue(propertyName, out var old) && Equals(old, value))
            {
                return;
            }

            values[propertyName] = value;
            OnPropertyChanged(propertyName);
        }

        protected T Property<T>(Expression<Func<T>> property)
        {
            return Get<T>(NameOf(property));
        }

        protected void Property<T>(Expression<Func<T>> property, T value)
        {
            Set(value, NameOf(property));
        }

        protected void NotifyAllPropertiesChanged()
        {
            OnPropertyChanged(string.Empty);
        }

        protected void RegisterValidators<T>(Expression<Func<T>> property, params IValidator[] propertyValidators)
        {
            RegisterValidators(property, () => true, propertyValidators);
        }

        /// <summary>
        /// The validators run only while the condition returns true.
        /// </summary>
        protected void RegisterValidators<T>(Expression<Func<T>> property, Func<bool> condition, params IValidator[] propertyValidators)
        {
            var name = NameOf(property);
            if (!validators.TryGetValue(name, out var list))
            {
                validators[name] = list = new List<Tuple<Func<bool>, IValidator[]>>();
            }

            list.Add(Tuple.Create(condition, propertyValidators));
        }

        private string GetError(string propertyName)
        {
            if (propertyName == null || !validators.TryGetValue(propertyName, out var list))
            {
                return null;
            }

            var value = GetType().GetProperty(propertyName)?.GetValue(this);
            return list.Where(entry => entry.Item1())
                .SelectMany(entry => entry.Item2)
                .Select(validator => validator.Validate(value))
                .FirstOrDefault(error => error != null);
        }

        private static string NameOf<T>(Expression<Func<T>> property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}
