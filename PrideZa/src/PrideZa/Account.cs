using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using PrideZa.Core;

namespace PrideZa {

	public class Account : AccountBase, INotifyPropertyChanged
	{
		public Account() {
			Fields = new ObservableCollection<IField>();
		}

		/// <summary>
		/// Copies the account's values; its fields are held in an observable list.
		/// </summary>
		public Account(IAccount account) : this() {
			ID = account.ID;
			Name = account.Name;
			ParentID = account.ParentID;
			Template = account.Template;
			Created = account.Created;
			Modified = account.Modified;
			Icon = account.Icon;
			Notes = account.Notes;
			AutoTypeConfig = account.AutoTypeConfig;

			foreach (var f in account.Fields)
				Fields.Add(f);
		}

		/// <summary>
		/// A deep copy that stays an Account.
		/// </summary>
		public override IAccount Clone() {
			return new Account(base.Clone());
		}
		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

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

		public override string ParentID {
			get { return base.ParentID; }
			set {
				base.ParentID = value;
				OnPropertyChanged("ParentID");
			}
		}

		public override ITemplate Template {
			get { return base.Template; }
			set {
				base.Template = value;
				OnPropertyChanged("Template");
			}
		}

		public override DateTime Created {
			get { return base.Created; }
			set {
				base.Created = value;
				OnPropertyChanged("Created");
			}
		}

		public override DateTime Modified {
			get { return base.Modified; }
			set {
				base.Modified = value;
				OnPropertyChanged("Modified");
			}
		}

		public override string Icon {
			get { return base.Icon; }
			set {
				base.Icon = value;
				OnPropertyChanged("Icon");
			}
		}

		public override IList<IField> Fields {
			get { return base.Fields; }
			set {
				base.Fields = value;
				OnPropertyChanged("Fields");
			}
		}

		public override string Notes {
			get { return base.Notes; }
			set {
				base.Notes = value;
				OnPropertyChanged("Notes");
			}
		}

		#endregion
	}
}
