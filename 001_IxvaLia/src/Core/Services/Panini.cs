/*
 * Builds Sanskrit noun declension tables in Devanagari from a word and gender. Only feminine words
 * are handled: the final vowel sign picks an ending table, its endings are added to the word minus
 * that sign, and a retroflex check picks between two spellings of the split endings. Each table
 * row becomes one DeclDevaList with singular, dual and plural forms.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IxvaLia.Core.Models;

namespace IxvaLia.Core.Services
{
	public class Panini
	{
		public Declension GetDeclensions(string word, SanGenderLatin gender)
		{
			ObservableCollection<DeclDevaList> devaList = null;

			// Only the feminine branch fills the list; masculine and neuter words give a
			// Declension whose list is null.
			switch (gender)
			{
				case SanGenderLatin.Feminine:
					devaList = GetFeminineDeclensions(word);
					break;
				case SanGenderLatin.Masculine:
					break;
				case SanGenderLatin.Neuter:
					break;
			}

			var decl = new Declension
			{
				DeclDevaList = devaList
			};

			return decl;

		}

		private ObservableCollection<DeclDevaList> GetFeminineDeclensions(string word)
		{
			// Blank input gives null, while a final letter without a table gives an empty
			// collection.
			if (string.IsNullOrWhiteSpace(word))
				return null;

			ObservableCollection<DeclDevaList> collection = new ObservableCollection<DeclDevaList>();
			char[] retroflexes = { 'ष', 'र', 'ऋ', 'ृ', 'ॠ', 'ॄ' };
			// These consonants, vowel signs and the virama may stand between a retroflex trigger
			// and the ending without blocking the retroflex form.
			char[] retroNoIntercept =
				{
					'क', 'ख', 'ग', 'घ', 'ङ',
					'प', 'फ', 'ब', 'भ', 'म',
					'य', 'र', 'व', 'ह',
					'ा', 'ि', 'ी', 'ु', 'ू', 'ृ', 'ॄ', 'े', 'ै', 'ो', 'ौ', '्',
				};

			// Eight rows, numbered 1 to 8 through DeclNum, each hold singular, dual and plural
			// endings; a bar separates the plain form from the retroflex form.
			string[][] aCase = {
				new string[]{"ा", "े", "ाः"},
				new string[]{"ाम्", "े", "ाः"},
				new string[]{"या", "ाभ्याम्", "ाभिः"},
				new string[]{"ायै", "ाभ्याम्", "ाभ्यः"},
				new string[]{"ायाः", "ाभ्याम्", "ाभ्यः"},
				new string[]{"ायाः", "योः", "ानाम्|ाणाम्"},
				new string[]{"ायाम्", "योः", "ासु"},
				new string[]{"े", "े", "ाः"}
			};
			string[][] inner_i_case = {
				new string[]{"ी", "्यौ", "्यः"},
				new string[]{"ीम्", "्यौ", "ीः"},
				new string[]{"्या", "ीभ्याम्", "ीभिः"},
				new string[]{"्यै", "ीभ्याम्", "ीभ्यः"},
				new string[]{"्याः", "ीभ्याम्", "ीभ्यः"},
				new string[]{"्याः", "्योः", "ीनाम्|ीणाम्"},
				new string[]{"्याम्", "्योः", "ीषु"},
				new string[]{"ि", "्यौ", "्यः"}
			};

			var lastC = word.Last();
			// Only the final vowel sign is removed, so e.g. लता becomes लत and the row 2 singular
			// yields लताम्.
			string modWord = word.Remove(word.Length -1);

			string[][] decl = null;
			switch (lastC)
			{
				case 'ा':
					if (!word.Equals("सा"))
						decl = aCase;
					break;
				case 'ि':
					if (!word.EndsWith("ति"))
						break;
					break;
				case 'ी':
					decl = inner_i_case;
					break;
				case 'ु':
					break;
				case 'ू':

					break;
				case 'ृ':

					break;
				default:
					break;
			}

			if (decl != null)
			{
				for (int caseIndex = 0; caseIndex < 8; caseIndex++)
				{
					var singleDecl = new DeclDevaList
					{
						DeclNum = caseIndex + 1
					};

					for (int numberIndex = 0; numberIndex < 3; numberIndex++)
					{
						string _decl = "";

						string letter = decl[caseIndex][numberIndex];
						if (letter.Contains("|"))
						{
							string[] variants = letter.Split('|');
							// Looks back from the end for the nearest retroflex trigger; any later
							// character outside retroNoIntercept keeps the plain form. E.g. रमा
							// has र followed only by म, so it gets रमाणाम्, while लता has no
							// trigger and gets लतानाम्.
							if (modWord.Any(i => retroflexes.Any(j => j.Equals(i))))
							{
								for (int k = modWord.Length -1 ; k >= 0; k--)
								{
									var curChar = modWord[k];
									bool isRetro = retroflexes.Any(j => j.Equals(curChar));
									if (!isRetro)
									{
										continue;
									}
									else
									{
										if (modWord.Substring(k + 1).Any(j => !retroNoIntercept.Any(l => l.Equals(j))))
										{
											letter = variants[0];
											break;
										}
										else
										{
											letter = variants[1];
											break;
										}
									}

								}

								
							}
							else
							{
								letter = variants[0];
							}
						}
						
						
						_decl = modWord + letter;
						switch (numberIndex)
						{
							case 0:
								singleDecl.Singular = _decl;
								break;
							case 1:
								singleDecl.Dual = _decl;
								break;
							case 2:
								singleDecl.Plural = _decl;
								break;
						}
					}
					collection.Add(singleDecl);
				}
			}

			return collection;
		}
	}
}
