/*
 * Stores an item's named values in a local dictionary, or in the source object's public property
 * of the same name when there is one; that property is looked up by reflection on each access.
 * SetValue writes only when the converted current value differs, then calls OnPropertyChanged.
 * ConvertTo adapts a value to the type that is asked for or to the type of the property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DevExpress.Maui.Scheduler {
    /// <summary>
    /// An item's values: kept in the item, or read from and written to the property of the same
    /// name of the app's source object behind it.
    /// </summary>
    public abstract class SourceObjectContainer {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        object sourceObject;
        /// <summary>
        /// A source object given to an item that has values already takes them.
        /// </summary>
        internal object SourceObject {
            get => sourceObject;
            set {
                sourceObject = value;
                // ToList walks a copy because Write can store back into values. The pairs stay in
                // values after they are written to the object.
                foreach(KeyValuePair<string, object> pair in values.ToList())
                    Write(pair.Key, pair.Value);
            }
        }
        public object Id { get => GetValue<object>(nameof(Id)); set => SetValue(nameof(Id), value); }
        protected T GetValue<T>(string name) {
            PropertyInfo property = FindSourceProperty(name);
            // A source property takes precedence over a stored value of the same name. Without a
            // source object or such a property, the stored value is used, or null if there is
            // none.
            object value = property != null ? property.GetValue(SourceObject) : values.GetValueOrDefault(name);
            // Null gives default(T), for example 0 for int; any other value is converted, so a
            // long 5 read as int gives 5.
            return value == null ? default : (T)ConvertTo(value, typeof(T));
        }
        protected void SetValue<T>(string name, T value) {
            // An unchanged value writes nothing and raises no notification.
            if(EqualityComparer<T>.Default.Equals(GetValue<T>(name), value))
                return;
            Write(name, value);
            OnPropertyChanged(name);
        }
        void Write(string name, object value) {
            PropertyInfo property = FindSourceProperty(name);
            // A read-only source property is not written; the value goes into values instead.
            if(property != null && property.CanWrite)
                property.SetValue(SourceObject, value == null ? null : ConvertTo(value, property.PropertyType));
            else
                values[name] = value;
        }
        protected virtual void OnPropertyChanged(string name) {
        }
        PropertyInfo FindSourceProperty(string name) {
            return SourceObject?.GetType().GetProperty(name);
        }
        static object ConvertTo(object value, Type type) {
            // Nullable targets convert to their underlying type, so int? accepts an int.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if(type.IsInstanceOfType(value))
                return value;
            // Enum.ToObject takes an integral value: 2 as a DayOfWeek gives Tuesday.
            if(type.IsEnum)
                return Enum.ToObject(type, value);
            // Convert.ChangeType needs an IConvertible value and throws when no conversion exists,
            // such as "abc" read as int.
            return Convert.ChangeType(value, type);
        }
    }
}
