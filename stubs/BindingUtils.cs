// Stand-in for the maker's core package: creates the framework's bindable properties for the views and the storage.
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Core.Internal {
	public class BindingUtils {
		public static readonly BindingUtils Instance = new BindingUtils();
		public BindableProperty CreateBindableProperty<TOwner, TValue>(string name, TValue defaultValue = default, BindingMode mode = BindingMode.OneWay,
			BindableProperty.ValidateValueDelegate validateValue = null, BindableProperty.BindingPropertyChangedDelegate propertyChanged = null,
			BindableProperty.CoerceValueDelegate coerceValue = null, BindableProperty.BindingPropertyChangingDelegate propertyChanging = null,
			BindableProperty.CreateDefaultValueDelegate defaultValueCreator = null) {
			return BindableProperty.Create(name, typeof(TValue), typeof(TOwner), defaultValue, mode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
		}
		public BindablePropertyKey CreateBindablePropertyReadOnly<TOwner, TValue>(string name, TValue defaultValue = default, BindingMode mode = BindingMode.OneWay,
			BindableProperty.ValidateValueDelegate validateValue = null, BindableProperty.BindingPropertyChangedDelegate propertyChanged = null) {
			return BindableProperty.CreateReadOnly(name, typeof(TValue), typeof(TOwner), defaultValue, mode, validateValue, propertyChanged);
		}
	}
	/// <summary>
	/// Bindable properties that hold child objects: a change first tells an owner that is an
	/// IBindingContextParent, then calls the owner's handler.
	/// </summary>
	public class BPRegistrar<TOwner> where TOwner : BindableObject {
		public BindableProperty Create<TValue>(string name, TValue defaultValue, System.Action<TOwner, TValue, TValue> changed,
			BindableProperty.ValidateValueDelegate validateValue = null, BindableProperty.CoerceValueDelegate coerceValue = null, BindingMode mode = BindingMode.OneWay) {
			return BindableProperty.Create(name, typeof(TValue), typeof(TOwner), defaultValue, mode, validateValue, (bindable, oldValue, newValue) => {
				(bindable as IBindingContextParent)?.ChildChanged(oldValue as BindableObject, newValue as BindableObject);
				changed?.Invoke((TOwner)bindable, (TValue)oldValue, (TValue)newValue);
			}, coerceValue: coerceValue);
		}
	}
	public interface IBindingContextParent {
		void ChildChanged(BindableObject oldObj, BindableObject newObj);
	}
	public static class MauiReflection {
		public static class BindableObject {
			public static void SetInheritedBindingContext(Microsoft.Maui.Controls.BindableObject bindable, object value) {
				Microsoft.Maui.Controls.BindableObject.SetInheritedBindingContext(bindable, value);
			}
		}
	}
	public static class EnumerableExtensions {
		public static void ForEach<T>(this System.Collections.Generic.IEnumerable<T> source, System.Action<T> action) {
			foreach(T item in source)
				action(item);
		}
	}
}
