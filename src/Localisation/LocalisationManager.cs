using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Tortavel.ToolKit;
using Tortavel.Kubiko.Data.PlayerData;

namespace Tortavel.Kubiko.Localisation
{
	public enum LocalisationPages
	{
		General,
		Options,
		Popups,
		Game,
		Levels,
		Achievements,
		Wikipedia,
		Tutorial
	}

	/// <summary>
	/// The game's texts, read from Resources/Localisation/[code] (pages of keys and texts).
	/// </summary>
	public class LocalisationManager : SimpleSingleton<LocalisationManager>
	{
		private Dictionary<LanguageCode, JsonData> _languages = new Dictionary<LanguageCode, JsonData>();

		/// <summary>
		/// The text of the key on the page in the player's language, else in English, else the key.
		/// </summary>
		public string Get(string key, LocalisationPages page)
		{
			string text = Find(PlayerDataManager.Instance.Data.GetCurrentLanguage(), key, page);
			if (text == null)
			{
				text = Find(LanguageCode.EN, key, page);
			}
			return text ?? key;
		}

		private string Find(LanguageCode language, string key, LocalisationPages page)
		{
			JsonData texts;
			if (!_languages.TryGetValue(language, out texts))
			{
				TextAsset file = Resources.Load<TextAsset>("Localisation/" + language);
				texts = file != null ? JsonMapper.ToObject(file.text) : null;
				_languages[language] = texts;
			}

			string pageName = page.ToString();
			if (texts == null || !texts.ContainsKey(pageName) || !texts[pageName].ContainsKey(key))
			{
				return null;
			}
			return (string)texts[pageName][key];
		}
	}
}
