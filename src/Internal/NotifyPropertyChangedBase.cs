using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.Maui.Scheduler.Internal {
	public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Sets the field, raises PropertyChanged and calls changed, only when the value differs.
		/// </summary>
		protected bool SetProperty<T>(ref T field, T value, string propertyName, Action changed = null) {
			if(EqualityComparer<T>.Default.Equals(field, value))
				return false;
			field = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			changed?.Invoke();
			return true;
		}
	}
	public abstract class BindableBase : NotifyPropertyChangedBase {
	}
}
