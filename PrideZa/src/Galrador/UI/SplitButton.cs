/*
 * A WPF button that exposes a main Button, a MenuButton and a PlacementMode as bindable dependency
 * properties, so a template or style can arrange the two parts. The class defines no behaviour of
 * its own beyond those properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Galrador.UI {
	public class SplitButton : Button {
		#region Dependency properties
		/// <summary>
		/// All three properties are registered without metadata, so Button and MenuButton start as
		/// null, MainButtonLocation starts as PlacementMode's zero value, and setting them runs no
		/// callback.
		/// </summary>
		public static readonly DependencyProperty ButtonProperty =
			DependencyProperty.Register("Button", typeof(Button), typeof(SplitButton));

		public Button Button {
			get { return (Button)GetValue(ButtonProperty); }
			set { SetValue(ButtonProperty, value); }
		}

		public static readonly DependencyProperty MenuButtonProperty =
			DependencyProperty.Register("MenuButton", typeof(MenuButton), typeof(SplitButton));

		public MenuButton MenuButton {
			get { return (MenuButton)GetValue(MenuButtonProperty); }
			set { SetValue(MenuButtonProperty, value); }
		}

		public static readonly DependencyProperty MainButtonLocationProperty =
			DependencyProperty.Register("MainButtonLocation", typeof(PlacementMode), typeof(SplitButton));

		public PlacementMode MainButtonLocation {
			get { return (PlacementMode)GetValue(MainButtonLocationProperty); }
			set { SetValue(MainButtonLocationProperty, value); }
		}
		#endregion
	}
}
