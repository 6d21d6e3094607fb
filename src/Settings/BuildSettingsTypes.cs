/*
 * Build settings enumerations and small value types: store build targets, data source kinds,
 * contact link kinds, and the currency and amount of a sharing reward.
 */
namespace Tortavel.Kubiko.Settings
{
	public enum BuildType
	{
		GooglePlay,
		iOSAppStoreFree,
		Generic,
		Apple
	}

	public enum GameDataSourceType
	{
		SQLite
	}

	public enum PlayerDataSourceType
	{
		SERIALIZED_FILE
	}

	public enum ContactLinkType
	{
		Email,
		Web
	}

	public struct ContactLink
	{
		public ContactLinkType type;
		public string link;
	}

	public enum SocialSharingReward
	{
		None,
		Coins
	}

	public struct SharingReward
	{
		public SocialSharingReward Currency;
		public int Amount;
	}
}
