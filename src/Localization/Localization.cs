/*
 * Turns a localization key into text from App.LocalizationData and loads that dictionary from the
 * JSON file on first use. ProvideValue serves XAML and GetString serves code, and both follow the
 * same steps. Any failure, such as a missing file or an unknown key, returns the key itself.
 */
using LanroTra.Localization;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Localization
{
	/// <summary>
	/// ContentProperty lets XAML pass the key as the extension's positional argument.
	/// </summary>
	[ContentProperty("Localizationkey")]
	public class Localization : IMarkupExtension
	{

		public string Localizationkey { get; set; }

		public Localization()
		{
		}

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			try
			{
				if (App.LocalizationData != null)
				{
					// Once the table is loaded, an absent key throws KeyNotFoundException, which
					// the catch turns into the key.
					return App.LocalizationData[Localizationkey];
				}
				else
				{
					// A null or empty key returns early, so the file is not read for it.
					if (string.IsNullOrEmpty(Localizationkey))
					{
						return Localizationkey;
					}
					App.LocalizationData = Helper.IFileReadWrite.ReadData();
					return App.LocalizationData[Localizationkey];
				}
			}

			catch
			{
				return Localizationkey;
			}
		}


		public static string GetString(string Localizationkey)
		{
			try
			{
				if (App.LocalizationData != null)
				{
					return App.LocalizationData[Localizationkey];
				}
				else
				{
					if (string.IsNullOrEmpty(Localizationkey))
					{
						return Localizationkey;
					}
					App.LocalizationData = Helper.IFileReadWrite.ReadData();
					return App.LocalizationData[Localizationkey];
				}
			}

			catch
			{
				return Localizationkey;
			}
		}
	}
}
