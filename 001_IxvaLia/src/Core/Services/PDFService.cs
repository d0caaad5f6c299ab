/*
 * Static declension-sheet entry point whose empty body makes every call a no-op.
 */
using System.Collections.ObjectModel;
using IxvaLia.Core.Models;

namespace IxvaLia.Core.Services
{
	public static class PDFService
	{
		public static void GetDeclensionSheet(string fontName, string word, string gender, ObservableCollection<SimpleDeclension> declensions)
		{
		}
	}
}
