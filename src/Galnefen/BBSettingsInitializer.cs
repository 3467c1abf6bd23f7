/*
 * Supplies a new BBSettings instance whenever a fresh settings state is needed.
 */
using BeastBreaker;

namespace Galnefen
{
	public class BBSettingsInitializer : SettingsStateInitializer
	{
		public override SettingsState CreateFreshSettingsFile()
		{
			return new BBSettings();
		}
	}
}
