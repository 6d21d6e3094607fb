using System;

namespace Tortavel.ToolKit
{
	public enum LanguageCode
	{
		EN,
		DE,
		FR,
		ES,
		PT,
		IT,
		RU,
		ZH,
		KO,
		JA,
		UK,
		CS,
		TR
	}

	public static class LocalizationSettings
	{
		/// <summary>
		/// The language of a code such as "DE" or "de"; English when the code is unknown.
		/// </summary>
		public static LanguageCode GetLanguageEnum(string code)
		{
			LanguageCode language;
			if (Enum.TryParse(code, true, out language))
			{
				return language;
			}
			return LanguageCode.EN;
		}
	}
}
