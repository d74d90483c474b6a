/*
 * View model for IdentitySettingsWindow, tied to it by the Window attribute, holding SPN and UPN
 * identity strings and three flags for DNS, SPN and UPN identity. Setting any flag true clears the
 * other two, so at most one is true at a time. All three can be false, because clearing a flag
 * never sets another. Every property change raises PropertyChanged. DefaultCommand closes the
 * dialog with true through a callback that the window supplies.
 */
using Planbilanz.Presentation;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Planbilanz
{
	[Window(typeof(IdentitySettingsWindow))]
	class IdentitySettings : INotifyPropertyChanged, ICloseDialog
	{
		#region Private Fields
		private bool hasActiveDirectoryDnsIdentity;
		private bool hasActiveDirectorySpnIdentity;
		private bool hasActiveDirectoryUpnIdentity;
		private string spnIdentity;
		private string upnIdentity;
		#endregion Private Fields

		#region Properties
		public bool HasDnsIdentity {
			get { return hasActiveDirectoryDnsIdentity; }
			set
			{
				if (hasActiveDirectoryDnsIdentity != value)
				{
					hasActiveDirectoryDnsIdentity = value;
					OnHasDnsIdentityChanged();
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Clearing the peers re-enters their setters. There the new value is false, so their
		/// handlers do nothing and the cascade stops after one level. The peers' notifications fire
		/// before this property's own notification.
		/// </summary>
		void OnHasDnsIdentityChanged()
		{
			if (HasDnsIdentity)
			{
				HasSpnIdentity = false;
				HasUpnIdentity = false;
			}
		}

		public bool HasSpnIdentity {
			get { return hasActiveDirectorySpnIdentity; }
			set
			{
				if (hasActiveDirectorySpnIdentity != value)
				{
					hasActiveDirectorySpnIdentity = value;
					OnHasSpnIdentityChanged();
					OnPropertyChanged();
				}
			}
		}

		void OnHasSpnIdentityChanged()
		{
			if (HasSpnIdentity)
			{
				HasDnsIdentity = false;
				HasUpnIdentity = false;
			}
		}

		public bool HasUpnIdentity {
			get { return hasActiveDirectoryUpnIdentity; }
			set
			{
				if (hasActiveDirectoryUpnIdentity != value)
				{
					hasActiveDirectoryUpnIdentity = value;
					OnHasUpnIdentityChanged();
					OnPropertyChanged();
				}
			}
		}

		void OnHasUpnIdentityChanged()
		{
			if (HasUpnIdentity)
			{
				HasDnsIdentity = false;
				HasSpnIdentity = false;
			}
		}

		public string SpnIdentity {
			get { return spnIdentity; }
			set
			{
				// String.Equals accepts nulls, so assigning null over null raises nothing.
				if (!String.Equals(spnIdentity, value))
				{
					spnIdentity = value;
					OnPropertyChanged();
				}
			}
		}

		public string UpnIdentity {
			get { return upnIdentity; }
			set
			{
				if (!String.Equals(upnIdentity, value))
				{
					upnIdentity = value;
					OnPropertyChanged();
				}
			}
		}

		public ICommand DefaultCommand { get; }
		#endregion Properties

		/// <summary>
		/// The flags derive from the strings. For example, ("a", "") gives SPN true and the others
		/// false; both empty gives DNS true. If both are non-empty, setting UPN last clears SPN, so
		/// UPN wins.
		/// </summary>
		public IdentitySettings(string spnIdentity, string upnIdentity)
		{
			DefaultCommand = new RelayCommand(OnDefault);

			SpnIdentity = spnIdentity;
			UpnIdentity = upnIdentity;
			HasDnsIdentity = String.IsNullOrEmpty(SpnIdentity) && String.IsNullOrEmpty(upnIdentity);
			HasSpnIdentity = !String.IsNullOrEmpty(SpnIdentity);
			HasUpnIdentity = !String.IsNullOrEmpty(UpnIdentity);
		}

		/// <summary>
		/// CloseDialog must already be set, because invoking a null callback throws.
		/// </summary>
		void OnDefault(object parameter) => CloseDialog(true);

		#region INotifyPropertyChanged and CloseDialog Members
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills in the calling property's name.
		/// </summary>
		void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		Action<bool?> closeDialog;

		/// <summary>
		/// The getter is private so that only this class can invoke the callback, while the window
		/// can still assign it.
		/// </summary>
		public Action<bool?> CloseDialog {
			private get { return closeDialog; }
			set
			{
				if (!Object.Equals(closeDialog, value))
				{
					closeDialog = value;
					OnPropertyChanged();
				}
			}
		}
		#endregion INotifyPropertyChanged Members
	}
}
