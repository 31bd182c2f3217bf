using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Galrador.UI
{
    /// <summary>
    /// A button that resembles a toggle-type button with a flag indicator that pops up a context menu.
    /// </summary>
    public class MenuButton : ToggleButton
    {
        /// <summary>
        /// The contextual menu to display when the button is clicked
        /// </summary>
        public ContextMenu Menu
        {
            // The menu is optional. When it is null, clicking does nothing.
            get { return (ContextMenu)GetValue(MenuProperty); }
            set { SetValue(MenuProperty, value); }
        }

        /// <summary>
        /// Registers the context menu dependency property.
        /// </summary>
        public static readonly DependencyProperty MenuProperty =
                DependencyProperty.Register("Menu", typeof(ContextMenu), typeof(MenuButton),
                new UIPropertyMetadata(null));

		/// <summary>
		/// Gets/sets the location to display the menu popup.
		/// </summary>
		public PlacementMode MenuLocation
		{
			// Defaults to Bottom, so the menu opens below the button unless this is set.
			get { return (PlacementMode)GetValue(MenuLocationProperty); }
			set { SetValue(MenuLocationProperty, value); }
		}

		/// <summary>
		/// Registers the <see cref="MenuLocation"/> dependency property
		/// </summary>
		public static readonly DependencyProperty MenuLocationProperty =
				DependencyProperty.Register("MenuLocation", typeof(PlacementMode), typeof(MenuButton), 
                new UIPropertyMetadata(PlacementMode.Bottom));

		/// <summary>
		/// Gets/sets whether a down arrow is displayed when the button can be used to show a menu
		/// </summary>
		public bool ShowArrow
		{
			get { return (bool)GetValue(ShowArrowProperty); }
			set { SetValue(ShowArrowProperty, value); }
		}

		/// <summary>
		/// Registers the <see cref="ShowArrow"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ShowArrowProperty =
				DependencyProperty.Register("ShowArrow", typeof(bool), typeof(MenuButton),
				new UIPropertyMetadata(true));

		/// <summary>
		/// Gets/sets whether the border should be displayed regardless of whether the mouse is
		/// hovering
		/// </summary>
		public bool AlwaysShowBorder
		{
			get { return (bool)this.GetValue(AlwaysShowBorderProperty); }
			set { SetValue(AlwaysShowBorderProperty, value); }
		}

		/// <summary>
		/// Registers the <see cref="AlwaysShowBorder"/> property
		/// </summary>
		public static readonly DependencyProperty AlwaysShowBorderProperty =
				DependencyProperty.Register("AlwaysShowBorder", typeof(bool), typeof(MenuButton),
				new UIPropertyMetadata(false));

        /// <summary>
        /// Constructs a context menu button.
        /// </summary>
        public MenuButton()
        {
            // so when the user clicks the button and the menu pops up,
            // the ToggleButton is in a checked state, too.
            System.Windows.Data.Binding b =
                new System.Windows.Data.Binding("Menu.IsOpen");

            // The binding source is the button itself, so the path follows whichever menu is
            // currently assigned. With no menu the path does not resolve.
            b.Source = this;

            // Binding IsChecked to the menu's IsOpen keeps the toggle state in step with the menu,
            // and closing the menu unchecks the button.
            this.SetBinding(MenuButton.IsCheckedProperty, b);
        }

        /// <summary>
        /// Called when the user clicks on the button.  The contextual menu
        /// is displayed.
        /// </summary>
        protected override void OnClick()
        {
            // This override replaces ToggleButton's click behaviour, so the button never toggles
            // itself. Its checked state comes only from the menu binding.
            if (this.Menu != null)
            {
				// The placement target and mode are set on every click, so a menu shared between
				// buttons opens next to whichever one was clicked.
				this.Menu.PlacementTarget = this;
				this.Menu.Placement = this.MenuLocation;
                this.Menu.IsOpen = true;
            }
        }
    }
}
