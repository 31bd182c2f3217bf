/*
 * A group tree node that raises PropertyChanged on each of its overridden property setters, so
 * bound views update. Storage lives in GroupBase, and each override writes the base value first
 * and then raises the event. Trees are copied in two ways. The IGroup constructor rebuilds every
 * child as a new Group or Account. Clone calls each child's own Clone.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using PrideZa.Core;

namespace PrideZa {

	public class Group : GroupBase, INotifyPropertyChanged
	{
		/// <summary>
		/// A single shared instance with a null ID and a localized name. Changes to its properties
		/// are seen by every user of Empty.
		/// </summary>
		public static readonly Group Empty = new Group
		{
			ID = null,
			Name = I18nUtils.GetString("Strings", "None"),
			SortIndex = 0,
		};

		/// <summary>
		/// The collections are ObservableCollections, so adding or removing children notifies
		/// through the collection itself. PropertyChanged fires only when a whole list is replaced.
		/// </summary>
		public Group() {
			Groups = new ObservableCollection<IGroup>();
			Accounts = new ObservableCollection<IAccount>();
		}

		/// <summary>
		/// Copies the scalar fields from any IGroup and recursively wraps its subgroups and
		/// accounts. A tree of plain IGroup objects becomes a tree of notifying Group and Account
		/// objects.
		/// </summary>
		public Group(IGroup group) : this() {
			ID = group.ID;
			Name = group.Name;
			Icon = group.Icon;
			ParentID = group.ParentID;
			SortIndex = group.SortIndex;

			foreach (var g in group.Groups)
				Groups.Add(new Group(g));

			foreach (var a in group.Accounts)
				Accounts.Add(new Account(a));
		}

		/// <summary>
		/// The parameterless constructor gives the clone fresh collections. Children are then
		/// copied by their own Clone, so the result's child types follow the source children.
		/// </summary>
		public override IGroup Clone() {
			var clone = new Group
			{
				ID = this.ID,
				Name = this.Name,
				Icon = this.Icon,
				ParentID = this.ParentID,
				SortIndex = this.SortIndex,
			};

			foreach (var g in Groups)
				clone.Groups.Add(g.Clone());

			foreach (var a in Accounts)
				clone.Accounts.Add(a.Clone());

			return clone;
		}
		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Subclasses can override this to react to changes. Passing the property name lets
		/// listeners refresh only that binding.
		/// </summary>
		protected virtual void OnPropertyChanged(string strPropertyName) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
			}
		}

		public override string ID {
			get { return base.ID; }
			set {
				base.ID = value;
				OnPropertyChanged("ID");
			}
		}

		public override string Name {
			get { return base.Name; }
			set {
				base.Name = value;
				OnPropertyChanged("Name");
			}
		}

		public override string Icon {
			get { return base.Icon; }
			set {
				base.Icon = value;
				OnPropertyChanged("Icon");
			}
		}

		/// <summary>
		/// Replacing the list raises "Groups". Changes inside the list are reported only if the new
		/// list itself notifies.
		/// </summary>
		public override IList<IGroup> Groups {
			get { return base.Groups; }
			set {
				base.Groups = value;
				OnPropertyChanged("Groups");
			}
		}

		public override IList<IAccount> Accounts {
			get { return base.Accounts; }
			set {
				base.Accounts = value;
				OnPropertyChanged("Accounts");
			}
		}

		public override string ParentID {
			get { return base.ParentID; }
			set {
				base.ParentID = value;
				OnPropertyChanged("ParentID");
			}
		}

		public override int SortIndex {
			get { return base.SortIndex; }
			set {
				base.SortIndex = value;
				OnPropertyChanged("SortIndex");
			}
		}

		#endregion
	}
}
