// Stand-in for the maker's core package: appearance objects and the owners and views that they notify.
using System;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core.Internal {
	public interface IAppearanceOwner {
		void OnAppearanceChanged(bool isThemeChanged);
	}
	public interface IAppearanceElement {
		void Attach(IAppearanceOwner owner);
		void Detach();
	}
	public interface IDXViewController {
		event EventHandler<DXViewInvalidateEventArgs> InvalidateView;
	}
	public class DXViewInvalidateEventArgs : EventArgs {
		public DXViewInvalidateEventArgs(bool isThemeChanged) { IsThemeChanged = isThemeChanged; }
		public bool IsThemeChanged { get; }
	}
}
namespace DevExpress.Maui.Core {
	/// <summary>
	/// Attached to one owner at a time; a change of BackgroundColor tells that owner.
	/// </summary>
	public abstract class AppearanceBase : BindableObject, IAppearanceElement {
		public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(AppearanceBase), null,
			propertyChanged: (bindable, oldValue, newValue) => ((AppearanceBase)bindable).owner?.OnAppearanceChanged(false));
		IAppearanceOwner owner;
		public Color BackgroundColor {
			get { return (Color)GetValue(BackgroundColorProperty); }
			set { SetValue(BackgroundColorProperty, value); }
		}
		void IAppearanceElement.Attach(IAppearanceOwner owner) { this.owner = owner; }
		void IAppearanceElement.Detach() { owner = null; }
	}
}
namespace DevExpress.Maui.Controls { }
namespace DevExpress.Maui.Controls.Internal { }
namespace DevExpress.Maui.Editors.Internal { }
