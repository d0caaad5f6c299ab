/*
 * Script options Devanagari, Latin and Combo, with Devanagari as the zero value.
 */
namespace NorraZo.Core
{
	public enum SanskritScript
	{
		Devanagari,
		Latin,
		Combo
	}
}
