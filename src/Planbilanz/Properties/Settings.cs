/*
 * Per-user settings for the service URL and the SPN and UPN identities, read and written by name
 * through ApplicationSettingsBase. Default is a single synchronized instance.
 */
namespace Planbilanz.Properties
{
	using System.Configuration;

	internal sealed class Settings : ApplicationSettingsBase
	{
		public static Settings Default { get; } = (Settings)Synchronized(new Settings());

		[UserScopedSetting]
		public string ServiceUrl
		{
			get { return (string)this[nameof(ServiceUrl)]; }
			set { this[nameof(ServiceUrl)] = value; }
		}

		[UserScopedSetting]
		public string SpnIdentity
		{
			get { return (string)this[nameof(SpnIdentity)]; }
			set { this[nameof(SpnIdentity)] = value; }
		}

		[UserScopedSetting]
		public string UpnIdentity
		{
			get { return (string)this[nameof(UpnIdentity)]; }
			set { this[nameof(UpnIdentity)] = value; }
		}
	}
}
