/*
 * Enumerates selectable dictionary identifiers, with Any as the first, zero-valued member.
 */
namespace NorraZo.Core
{
	public enum SanDictionaries
	{
		Any,
		Monier,
		Macdonell,
		Apte,
		Spoken,
		Kocherhina,
		Stchoupak,
		Wilson,
		MacdonellUkr
    }
}
