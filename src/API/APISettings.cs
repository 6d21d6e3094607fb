/*
 * Holds settings for platform APIs: an iCloud file name, which can be read back, and a Twitter key
 * and secret.
 */
namespace Tortavel.Kubiko.API
{
	public class APISettings
	{
		private string _iCloudFilename;
		private string _twitterKey;
		private string _twitterSecret;

		public void SetiCloudFilename(string filename)
		{
			_iCloudFilename = filename;
		}

		public void SetTwitter(string key, string secret)
		{
			_twitterKey = key;
			_twitterSecret = secret;
		}

		public string ICloudFilename
		{
			get { return _iCloudFilename; }
		}
	}
}
