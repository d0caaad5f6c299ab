/*
 * Turns a list of dictionary entries into one display string plus a collection of styled spans,
 * each an AttributedPart holding a type, a start offset and a length into that string.
 * GetAttributedTranslations walks the entries grouped by origin, homonym and conjugation, and
 * rewrites each raw text with the per-dictionary correction helpers. It appends every piece
 * through AppendAttributedPart, which strips inline <i>/<b> tags and records their spans at the
 * current end of the text. Right after each translation is appended, the span scanners search the
 * text from that translation's start offset, so every span they record is an absolute position in
 * the final string. The static NewLine property is shared by every caller.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using NorraZo.Core.Models;
using NorraZo.Core.Extensions;

namespace NorraZo.Core.Services
{
	/// <summary>
	/// Holds only static members, many of them string extension methods, and keeps no per-call
	/// state apart from the settable NewLine property.
	/// </summary>
	public static class DictionaryArticlesService
	{
		/// <summary>
		/// Turns a GrammarType into the span type used to colour it; any value without its own case
		/// maps to None.
		/// </summary>
		public static AttributedPart.ColorizableParts ConvertToColorizablePart(this GrammarType type)
		{
			switch (type)
			{
				case GrammarType.Adjective:
					return AttributedPart.ColorizableParts.Adjective;
				case GrammarType.Masculine:
					return AttributedPart.ColorizableParts.GenderMasculine;
				case GrammarType.Neuter:
					return AttributedPart.ColorizableParts.GenderNeuter;
				case GrammarType.Feminine:
					return AttributedPart.ColorizableParts.GenderFeminine;
				case GrammarType.Indeclinable:
					return AttributedPart.ColorizableParts.Indeclinable;
				case GrammarType.Pronoun:
					return AttributedPart.ColorizableParts.Pronoun;
				default:
					return AttributedPart.ColorizableParts.None;
			}
		}

		/// <summary>
		/// Output layout per origin: a title line, then Roman-numbered homonym headers when there
		/// is more than one Hom, then parts, conjugation headers and numbered translations. Each
		/// piece ends with newLine. OriginPositions maps each shown title to the offset where it
		/// starts, so a viewer can jump to a dictionary.
		/// </summary>
		public static AttributedArticle GetAttributedTranslations(ObservableCollection<ExtendedWord> words, string highlightedWord, bool showConjugations, SanskritScript script)
		{
			AttributedArticle ret = new AttributedArticle();
			// The first title always ends with this literal; from the second origin group on, the
			// NewLine property is used instead (see the assignment inside the loop).
			string newLine = "\n\n";
			string text = "";
			var attributes = new ObservableCollection<AttributedPart>();

			// LINQ GroupBy yields groups in the order their keys first appear, so dictionaries are
			// shown in the order of the incoming collection.
			var groupedByOriginWords = words.GroupBy(i => i.Origin);
			Dictionary<string, int> dictStartInd = new Dictionary<string, int>();
			foreach (var byOriginGroup in groupedByOriginWords)
			{
				// The display title differs from the raw key only for these two keys. Later
				// numbering checks compare this title with SanDictionaries.Wilson.ToString(), so
				// they fire only when the key is spelled exactly "Wilson".
				string preTitle = byOriginGroup.Key.Replace("spokensanskrit", "Spoken Sanskrit").Replace("kocherhina", "Kochergina");
				AppendAttributedPart(ref text, preTitle + newLine, attributes, AttributedPart.ColorizableParts.DictionaryTitle);
				// Start is recomputed from the lengths just appended. It matches the title's
				// offset as long as the title held no style tags for AppendAttributedPart to
				// strip.
				attributes.Add(new AttributedPart(AttributedPart.ColorizableParts.MediumText, text.Length - preTitle.Length - newLine.Length, preTitle.Length));
				// Two raw keys can yield one title, e.g. "kocherhina" and "Kochergina" both show
				// as "Kochergina"; only the first offset is kept.
				if (!dictStartInd.ContainsKey(preTitle))
				{
					dictStartInd[preTitle] = text.Length - preTitle.Length - newLine.Length;
				}

				newLine = NewLine;
				// These two live across all homonym groups of one origin, so a Parts string equal
				// to the last one shown is not written again under the next homonym.
				bool added_synonims = false;
				string prep_parts = "";

				var groupedByHomonym = byOriginGroup.GroupBy(i => i.Hom);
				foreach (var byHomonymGroup in groupedByHomonym)
				{
					SanDictionaries dictionary = byOriginGroup.Key.ToSanDictionary();

					//Hominym Header
					if (groupedByHomonym.Count() > 1)
					{
						// The header appears only when the origin has more than one Hom value. The
						// key is shifted by one before ToRomanNumber.
						AppendAttributedPart(ref text, (byHomonymGroup.Key + 1).ToRomanNumber() + newLine, attributes, AttributedPart.ColorizableParts.DictionaryTitle);
					}

					//Grammar rearrange
					IEnumerable<ExtendedWord> correctedGrammar = byHomonymGroup.ToList();
					// Stchoupak entries are split into one entry per paragraph, with the leading
					// grammar abbreviation moved to NounGrammar. GetSimpleArticles dispatches on
					// the literal origin "Stchoupak", so entries keyed "sthoupak" pass through
					// unsplit.
					if (dictionary == SanDictionaries.Stchoupak)
					{
						correctedGrammar = GetSimpleArticles(byHomonymGroup.ToList());
					}

					IEnumerable<IGrouping<string, ExtendedWord>> groupedByGrammar;
					// With conjugations hidden, the key selector returns null for every entry, so
					// all fall into one group. As a side effect it sets Conjugations to null on
					// the entry objects themselves. GroupBy is deferred, so this runs when the
					// groups are enumerated below.
					if (!showConjugations)
					{
						groupedByGrammar = correctedGrammar.GroupBy(i =>
						{
							i.Conjugations = null;
							return (string)null;
						});
					}
					else
					{
						// Each distinct Conjugations string becomes its own group, and its text is
						// shown as a header before that group's translations.
						groupedByGrammar = correctedGrammar.GroupBy(i => i.Conjugations);
					}
					//Grammar grouping
					bool added_with_prefixes = false;
					bool is_verb = false;
					foreach (var byGrammarGroup in groupedByGrammar)
					{
						//Spelling
						bool partsAppended = false;
						// Only the first entry's Parts is considered. It is shown when it is
						// non-blank and differs from DevaWord.
						if (byGrammarGroup.Count() > 0 && !string.IsNullOrWhiteSpace(byGrammarGroup.First().Parts) && !byGrammarGroup.First().Parts.Equals(byGrammarGroup.First().DevaWord))
						{
							// Parts is repeated only if nothing was shown yet for this origin or
							// it differs from the last Parts shown.
							if (!added_synonims || !byGrammarGroup.First().Parts.Equals(prep_parts))
							{
								string partsText = ApplySpecificDictCorrections(byGrammarGroup.First().Parts, dictionary);
								if (script == SanskritScript.Latin)
								{
									partsText = partsText.ToTranscription();
								}
								AppendAttributedPart(ref text, partsText + newLine, attributes, AttributedPart.ColorizableParts.None);
								added_synonims = true;
								prep_parts = byGrammarGroup.First().Parts;
								// A "√" in the parts line is what marks the homonym as a verb for
								// the prefix handling below.
								if (partsText.Contains("√"))
								{
									is_verb = true;
								}
								partsAppended = true;
							}
						}

						//skipping verbs
						if (!partsAppended && byGrammarGroup.Count() > 0 && dictionary == SanDictionaries.Wilson)
						{
							if (byGrammarGroup.Any(i => i.Translation.StartsWith("r. ") || i.Translation.Contains(" r. ")))
							{
								is_verb = true;
							}
						}

						//Noun grammar coloring
						if (!string.IsNullOrEmpty(byGrammarGroup.Key))
						{
							string grammarText = (script == SanskritScript.Devanagari) ? byGrammarGroup.Key : byGrammarGroup.Key.ToTranscription();
							AppendAttributedPart(ref text, grammarText + newLine, attributes, AttributedPart.ColorizableParts.None);
						}

						//Translation numbering
						int number = 1;
						string shownWord = null;
						int byGrammarCount = byGrammarGroup.Count();
						for (int ii = 0; ii < byGrammarCount; ii++)
						{
							ExtendedWord definition = byGrammarGroup.ElementAt(ii);
							// A group with a single definition is never numbered: with one item,
							// ii+1 is never less than the count.
							bool shouldNumerate = byGrammarCount > 1 || (added_with_prefixes && byGrammarCount > ii+1);

							//checking for verb translations
							if (shouldNumerate)
							{
								// For Wilson, numbering needs at least two definitions that do not
								// start with "E."; otherwise one real definition would be shown as
								// "1" next to an unnumbered "E." line.
								if (preTitle == SanDictionaries.Wilson.ToString())
								{
									shouldNumerate = byGrammarGroup.Where(j => !j.Translation.StartsWith("E.")).Count() > 1;
								}
							}
							// An "E." definition is left unnumbered, and number is decremented so
							// the increment below cancels out. Trace with [A, "E. …", B]: A gets
							// 1, the E. line gets none, and B gets 2.
							if (preTitle == SanDictionaries.Wilson.ToString() && (!string.IsNullOrEmpty(definition.Translation) && definition.Translation.StartsWith("E.")))
							{
								shouldNumerate = false;
								number--;
							}

							//checking for prefixes
							string translation = ApplySpecificDictCorrections(definition.Translation, dictionary);
							// Wilson verbs: the first translation that starts with a Devanagari
							// prefix from SanPrefixes, while number is still below the group size,
							// opens a "With prefixes:" section. Numbering restarts at 1.
							// shouldNumerate was computed earlier, so this definition's number is
							// the restarted 1.
							if (dictionary == SanDictionaries.Wilson & is_verb && !added_with_prefixes)
							{
								if (SanPrefixes.Any(prfx => translation.StartsWith(prfx)) && number < byGrammarCount)
								{
									AppendAttributedPart(ref text, "With prefixes:" + newLine, attributes, AttributedPart.ColorizableParts.DictionaryTitle);
									added_with_prefixes = true;
									number = 1;
								}
							}

							//Appending Number
							if (shouldNumerate)
							{
								// The number and three spaces get the DictionaryTitle style, like
								// the headers.
								AppendAttributedPart(ref text, number.ToString() + "   ", attributes, AttributedPart.ColorizableParts.DictionaryTitle);
							}
							number++;

							//Word
							if (!string.IsNullOrEmpty(definition.ArticleWord) && definition.DevaWord != definition.ArticleWord)
							{
								if (string.IsNullOrEmpty(shownWord) || shownWord != definition.DevaWord)
								{
									shownWord = definition.DevaWord;
									AppendAttributedPart(ref text, definition.DevaWord + " ", attributes, AttributedPart.ColorizableParts.None);
								}
							}
							// Captured after the head word but before the word grammar, so the
							// scanners below see the grammar abbreviation at the very start of
							// their range.
							int translationStartIndex = text.Length;

							//Word Grammar
							var wordGrammar = GetWordGrammar(definition);
							if (wordGrammar != null)
							{
								AppendAttributedPart(ref text, wordGrammar.ToString() + " ", attributes, AttributedPart.ColorizableParts.None);
							}

							//Translation
							if (script == SanskritScript.Latin)
							{
								translation = translation.ToTranscription();
							}
							AppendAttributedPart(ref text, translation + newLine, attributes, AttributedPart.ColorizableParts.None);

							// The scanners each search from translationStartIndex to the current
							// end of text, i.e. only the grammar and translation just appended.
							// They must run before anything else is appended.
							AddGrammarsAttributes(text, translationStartIndex, dictionary, attributes);
							AddAbbreviationsAttributes(text, translationStartIndex, dictionary, attributes);
							AddRedirectAttributes(text, translationStartIndex, dictionary, attributes);

							if (!string.IsNullOrWhiteSpace(highlightedWord))
							{
								// Both strings are lowercased so highlighting ignores case.
								AddHighlightedWordAttributes(text.ToLower(), highlightedWord.ToLower(), translationStartIndex, attributes);
							}

							//falling back to grammar prefixes 
							if (dictionary == SanDictionaries.Macdonell & is_verb && text.EndsWith("." + newLine) && !added_with_prefixes)
							{
								if (number < byGrammarCount)
								{
									AppendAttributedPart(ref text, "With prefixes:" + newLine, attributes, AttributedPart.ColorizableParts.DictionaryTitle);
									added_with_prefixes = true;
									number = 1;
								}
							}
						}
					}
				}
			}

			// Removes trailing spaces and newlines one character at a time, so the article does
			// not end with the final newLine separator.
			for (; text.EndsWith(" ") || text.EndsWith("\n"); )
			{
				text = text.Remove(text.Length - 1);
			}
			ret.Text = text;
			ret.Attributes = attributes;
			ret.OriginPositions = dictStartInd;
			return ret;
		}

		/// <summary>
		/// Adds a PaintedBackground span for each occurrence of word at or after startIndex.
		/// AllIndexesOf pairs are used here as start and end offsets, so the length is end minus
		/// start.
		/// </summary>
		private static void AddHighlightedWordAttributes(string text, string word, int startIndex, ObservableCollection<AttributedPart> attr)
		{
			if (!string.IsNullOrWhiteSpace(word))
			{
				var indexes = text.AllIndexesOf(startIndex, word);
				foreach (var index in indexes)
				{
					attr.Add(new AttributedPart(AttributedPart.ColorizableParts.PaintedBackground, index.Key, index.Value - index.Key));
				}
			}
		}

		/// <summary>
		/// Marks words after a "see" marker as RedirectWord spans, only for Kocherhina and Wilson.
		/// After a marker, the loop skips any run of stop tokens, then takes the text up to the
		/// next stop as the word. If a comma follows, it repeats for the next word in the list.
		/// Trace for "; see ram, gam.\n\n": "ram" is marked, the "," continues the loop, and "gam"
		/// is marked, ending at ".". lastSeeInd moves past each marked word so the outer search
		/// resumes after it. A word with no following stop gets no span. Every translation ends
		/// with a newline, which is a stop in both lists.
		/// </summary>
		private static void AddRedirectAttributes(string text, int startInd, SanDictionaries dictionary, ObservableCollection<AttributedPart> attr)
		{
			// translationText is the suffix from startInd, so local positions are added back to
			// startInd when spans are recorded.
			string translationText = text.Remove(0, startInd);
			switch (dictionary)
			{
				case SanDictionaries.Kocherhina:
					string[] after_stops_kocherhina = { " ", "?", ")", ",", ".", ";", ":", "\n", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" };
					string[] see_prefixes_kocherhina = { "см." };

					foreach (string seePref in see_prefixes_kocherhina)
					{
						int lastSeeInd = 0;
						while (translationText.Remove(0, lastSeeInd).Contains(seePref))
						{
							int tempInd = translationText.IndexOf(seePref, lastSeeInd);
							// The marker counts only at the start of the translation or after a
							// space; otherwise the search resumes one character past it.
							if (tempInd == 0 || translationText.Remove(0, tempInd - 1).StartsWith(' '))
							{
								int startPosition = tempInd + seePref.Length;
								string afterPrefix = translationText.Remove(0, startPosition);
								while (true)
								{
									if (afterPrefix.Length > 0 && afterPrefix.StartsWithAny(after_stops_kocherhina))
									{
										string foundstop = after_stops_kocherhina.FirstOrDefault(i => afterPrefix.StartsWith(i));
										afterPrefix = afterPrefix.Remove(0, foundstop.Length);
										startPosition += foundstop.Length;
									}
									else
									{
										if (string.IsNullOrWhiteSpace(afterPrefix))
										{
											lastSeeInd++;
											break;
										}

										var separation = afterPrefix.IndexOfAnyIndCount(after_stops_kocherhina);
										if (separation.Key == -1)
										{
											lastSeeInd++;
											break;
										}
										else
										{
											attr.Add(new AttributedPart(AttributedPart.ColorizableParts.RedirectWord, startInd + startPosition, separation.Key));
											// Each recorded redirect is also written to the
											// console.
											Console.WriteLine("Added redirect to: " + translationText.Substring(startPosition, separation.Key));
											lastSeeInd = startPosition + separation.Key;
											if (afterPrefix.Remove(0, separation.Key).StartsWithAny(",", " ,"))
											{
												afterPrefix = afterPrefix.Remove(0, separation.Key);
												startPosition += separation.Key;
											}
											else
											{
												break;
											}
										}
									}
								}
							}
							else
							{
								lastSeeInd = tempInd + 1;
							}
						}
					}
					break;
				case SanDictionaries.Wilson:
					// Because "also " and "and " are stop tokens, "see ram and gam" marks both
					// words: the " and" check below continues the loop, and the stop skipping
					// drops the space and "and ".
					string[] after_stops_wilson = { " ", ",", ".", ";", ":", ")", "also ", "and ", "&c.", "female", "\n" };
					string[] see_prefixes_wilson = { ". See", ". see", ") See", ") see", ", see", ": see", "; see" };

					foreach (string seePref in see_prefixes_wilson)
					{
						int lastSeeInd = 0;
						while (translationText.Remove(0, lastSeeInd).Contains(seePref))
						{

							int startPosition = translationText.IndexOf(seePref, lastSeeInd) + seePref.Length;
							string afterPrefix = translationText.Remove(0, startPosition);
							while (true)
							{
								if (afterPrefix.Length > 0 && afterPrefix.StartsWithAny(after_stops_wilson))
								{
									string foundstop = after_stops_wilson.FirstOrDefault(i => afterPrefix.StartsWith(i));
									afterPrefix = afterPrefix.Remove(0, foundstop.Length);
									startPosition += foundstop.Length;
								}
								else
								{
									// A "the"/"The" after the marker means prose follows rather
									// than a headword, so no span is made and the search moves on
									// by one character.
									if (string.IsNullOrWhiteSpace(afterPrefix) || afterPrefix.StartsWithAny("the", "The"))
									{
										lastSeeInd++;
										break;
									}

									var separation = afterPrefix.IndexOfAnyIndCount(after_stops_wilson);
									if (separation.Key == -1)
									{
										lastSeeInd++;
										break;
									}
									else
									{
										attr.Add(new AttributedPart(AttributedPart.ColorizableParts.RedirectWord, startInd + startPosition, separation.Key));
										Console.WriteLine("Added redirect to: " + translationText.Substring(startPosition, separation.Key));
										lastSeeInd = startPosition + separation.Key;
										if (afterPrefix.Remove(0, separation.Key).StartsWithAny(",", " ,", " and"))
										{
											afterPrefix = afterPrefix.Remove(0, separation.Key);
											startPosition += separation.Key;
										}
										else
										{
											break;
										}
									}
								}
							}
						}
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Adds Tooltip spans for known source and grammar abbreviations. Most entries carry a
		/// leading space, "(" or "\n", so they match only at a word boundary, and the span then
		/// includes that leading character. The same abbreviation at the very start of the
		/// translation has no leading character, so the per-dictionary blocks below add it
		/// explicitly with its literal length.
		/// </summary>
		private static void AddAbbreviationsAttributes(string text, int startIndex, SanDictionaries dictionary, ObservableCollection<AttributedPart> attr)
		{
			var abbrInds = text.AllIndexesOf(startIndex, " AV.", " A.V.", " АВ.", "Ācār.", "Ācāranirṇ.", " Ait.", "AitĀr.", "AitBr.", "AitUp.", "Ānand.", "Āpast.Śr.", "Āpast.", " Ār.", "Āp.", "ĀpGṛ.", "ĀpŚr.", "ĀŚvŚr.", " Bg.", "Bhāg.", "Bhar.", "Bhartṛ.", "BhP.", "BṛĀrUP.", "BṛĀrUp.", "(C.", " C.", "(К.", " К.", " Cat.", "-Caus.", "Caus.", "\ncs.", " cs.", " caus.", "Chāṇ.", "Cāṇ.", "Ch. Up.", "ChUP.", "ChUp.", "-Comp.", "InCompound\n\n", "Daśar.", "-Desid.", "Desid.", "\ndes.", " des.", " dés.", "Gaṇit.", "Hariv.", " Hit.", "-Intens.", "Intens.", "\nintv.", " intv.", " int.", "KaśīKh.", "KāśīKh.", "Kathās.", "Kauś.", "Kāv.", " Kir.", " Ku.", "KūrmaP.", " L.", "Malli.", "Mar.", "MhBh.", "MBh.", "Mb.", "Bh.", " Megh.", " Mn.", "(Mn.", " Ms.", "Mudr.", "Muṇd.", "MuṇdUp.", " N. ", " N.;", " N.:", "Naigh.", "Pāṇ.", "Pañc.", "Pañch.", "Pañcat.", "-Pass.", "Pass.", " Pat.", " Pur.", "Rāj.", "Rājat.", " R.", "Rām.", " RV.", "(RV.)", " Rv.", "Śāk.", "Śak.", "Ṣaḍv.Br.", "ShaḍvBr.", "ŚāṅkhBr.", "ŚāṅkhGṛ.", "ŚāṅkhGr.", "ŚāṅkhŚr.", "ŚBr.", "Sūryas.", "ŚvetUp.", " TS.", "v.l.", "(V.", " V.", "(В.", " В.", "Ved.", "VarBṛ.", "VarBṛS.", "VarBṛs.", "YĀjñ.", "Yājñ.", "Vikr.", " VP.", " V.P.", " VS.", " W.");

			if (dictionary == SanDictionaries.Stchoupak)
			{
				string afterPrefix = text.Remove(0, startIndex);
				// Stchoupak-only abbreviations. TryAdd leaves a start already found by the general
				// list unchanged.
				foreach (var verb_see in text.AllIndexesOf(startIndex, " n. ", " int.", " pass.", " ifc.", " iic.", " moy.", " act."))
				{
					// A start already found by the general list (" int.") keeps its first match.
					abbrInds.TryAdd(verb_see.Key, verb_see.Value);
				}
				if (afterPrefix.StartsWithAny("caus.", "pass."))
				{
					// "caus." and "pass." are 5 characters; the next branch's abbreviations are 4.
					abbrInds.Add(startIndex, startIndex + 5);
				}
				else if (afterPrefix.StartsWithAny("int.", "ifc.", "iic.", "moy.", "act."))
				{
					abbrInds.Add(startIndex, startIndex + 4);
				}
			}
			else if (dictionary == SanDictionaries.Macdonell)
			{
				string afterPrefix = text.Remove(0, startIndex);
				// Macdonell start-of-translation lengths: "N." 2, "cs."/"ps." 3, "des." 4 and
				// "intv." 5.
				if (afterPrefix.StartsWithAny("N."))
				{
					abbrInds.Add(startIndex, startIndex + 2);
				}
				else if (afterPrefix.StartsWithAny("cs.", "ps."))
				{
					abbrInds.Add(startIndex, startIndex + 3);
				}
				else if (afterPrefix.StartsWithAny("des."))
				{
					abbrInds.Add(startIndex, startIndex + 4);
				}
				else if (afterPrefix.StartsWithAny("intv."))
				{
					abbrInds.Add(startIndex, startIndex + 5);
				}
			}
			else if (dictionary == SanDictionaries.Wilson)
			{
				if (text.Remove(0, startIndex).StartsWith("E."))
				{
					abbrInds.Add(startIndex, startIndex + 2);
				}
			}

			// A trailing ";" or ":" is dropped from the span, so " N.;" and " N.:" tooltip only "
			// N.".
			foreach (var abbrInd in abbrInds)
			{
				var abbr = abbrInd;
				if (text.Substring(abbr.Key, abbr.Value - abbr.Key).EndsWithAny(";", ":"))
				{
					abbr = new KeyValuePair<int, int>(abbr.Key, abbr.Value - 1);
				}

				// A tooltip is skipped when an earlier one starts at the same index or its start
				// lies strictly inside an earlier one. For nested matches such as "Bh." inside
				// "MBh.", the result depends on which pair is enumerated first.
				if (!attr.Any(i => i.Type == AttributedPart.ColorizableParts.Tooltip && i.StartInd == abbr.Key) &&
					!attr.Any(i => i.Type == AttributedPart.ColorizableParts.Tooltip && abbr.Key > i.StartInd && abbr.Key < i.EndInd))
				{
					attr.Add(new AttributedPart(AttributedPart.ColorizableParts.Tooltip, abbr.Key, abbr.Value - abbr.Key));
				}
			}
		}

		/// <summary>
		/// Separator placed after every piece except the first origin title. Changing it affects
		/// every later call, since it is static.
		/// </summary>
		public static string NewLine { get; set; } = "\n\n";

		/// <summary>
		/// Per-dictionary rewrite applied to parts and translations before they are appended. For
		/// Monier the markers inserted and then deleted have this net effect: a paragraph break
		/// goes before "to " after ";", ")" or "),", except where ")"/")," are followed by "to be
		/// ", or ")" by "to (". For example "go; to walk" becomes "go;\n\nto walk".
		/// Caus./Pass./Desid./Intens. after ":" or ";" also start a new paragraph. The result is
		/// then undoubled, diacritic-normalised and stress-normalised.
		/// </summary>
		private static string ApplySpecificDictCorrections(this string text, SanDictionaries origin)
		{
			string newText = text;
			switch (origin)
			{
				case SanDictionaries.Monier:
					newText = NormalizeStress(NormalizeDiacritic(MonierUndouble(text
						.Replace("; to ", ";\n\n!%breakUp\n\nto ")
						.Replace(") to ", ")\n\n!StartVerbTranslations\n\nto ")
						.Replace("), to ", "),\n\n!StartVerbTranslations\n\nto ")
						.Replace(": Caus.", ":\n\nCaus.")
						.Replace("; Caus.", ";\n\nCaus.")
						.Replace(": Pass.", ":\n\nPass.")
						.Replace(": Desid.", ":\n\nDesid.")
						.Replace(": Intens.", ":\n\nIntens.")
						.Replace("; Intens.", ";\n\nIntens.")
						.Replace(")\n\n!StartVerbTranslations\n\nto (", ") to (")
						.Replace(")\n\n!StartVerbTranslations\n\nto be ", ") to be ")
						.Replace("),\n\n!StartVerbTranslations\n\nto be ", "), to be ")
						.Replace("\n\n!%breakUp", "")
						.Replace("\n\n!StartVerbTranslations", ""))));
					break;
				case SanDictionaries.Spoken:
					// Splitting "m.f." and "m.,n." with a space gives " f." and " n." the leading
					// space that the gender patterns in GetColoredArticle need.
					newText = text
						.Replace("m.,n.", "m. n.")
						.Replace("m.f.", "m. f.");
					break;
				case SanDictionaries.Macdonell:
					// Dashes next to "˚" become em dashes, and underscores become a tie mark with
					// spaces. FixStressAnusvara then drops a stress sign directly before an
					// anusvara.
					newText = FixStressAnusvara(text
						.Replace("˚--", "˚—")
						.Replace("--˚", "—˚")
						.Replace("_", " ͜ "));
					break;
				case SanDictionaries.Kocherhina:
					// The quote-and-slash pairs become « and » guillemets.
					newText = text
						.Replace("\"/", "«")
						.Replace("/\"", "»");
					break;
				default:
					break;
			}
			return newText;
		}

		private static void AddGrammarsAttributes(string text, ObservableCollection<AttributedPart> attr)
		{
			AddGrammarsAttributes(text, 0, attr);
		}

		private static void AddGrammarsAttributes(string text, int startInd, ObservableCollection<AttributedPart> attr)
		{
			AddGrammarsAttributes(text, startInd, SanDictionaries.Any, attr);
		}

		/// <summary>
		/// Casts the ints 0 to 5 to GrammarType and colours each type's matches. Start and end
		/// pairs from GetColoredArticle become start and length spans.
		/// </summary>
		private static void AddGrammarsAttributes(string text, int startInd, SanDictionaries origin, ObservableCollection<AttributedPart> attr)
		{
			for (int grammarNum = 0; grammarNum < 6; grammarNum++)
			{
				Dictionary<int, int> customColored = GetColoredArticle(text, startInd, (GrammarType)grammarNum, origin);
				AttributedPart.ColorizableParts type = ((GrammarType)grammarNum).ConvertToColorizablePart();
				foreach (var custom in customColored)
				{
					attr.Add(new AttributedPart(type, custom.Key, custom.Value - custom.Key));
				}
			}
		}

		/// <summary>
		/// Does nothing for a null text or an empty piece. Style tags are stripped before
		/// appending, with their spans offset by the current length, and the typed span covers the
		/// stripped length. Example: at length 10, "&lt;i&gt;ab&lt;/i&gt;\n\n" appends "ab\n\n" and
		/// records Italic(10, 2) plus, if type is not None, a span (10, 4).
		/// </summary>
		private static void AppendAttributedPart(ref string text, string extraText, ObservableCollection<AttributedPart> attributes, AttributedPart.ColorizableParts type)
		{
			if (text != null && !string.IsNullOrEmpty(extraText))
			{
				int startInd = text.Length;
				ApplyTextStyleAttributes(ref extraText, attributes, startInd);
				text += extraText;
				if (type != AttributedPart.ColorizableParts.None)
				{
					attributes.Add(new AttributedPart(type, startInd, extraText.Length));
				}
			}
		}

		/// <summary>
		/// Repeatedly removes the first tag found, upper- or lowercase. An opening tag records its
		/// index in the already-stripped text, and the matching close adds a span from there to its
		/// own index. Example: "a&lt;b&gt;xy&lt;/b&gt;" becomes "axy", with Bold at offset+1 and
		/// length 2. A second opening tag of the same kind overwrites the first, a close without an
		/// open is just removed, and an unclosed open yields no span.
		/// </summary>
		private static void ApplyTextStyleAttributes(ref string text, ObservableCollection<AttributedPart> attributes, int extraTextPosition = 0)
		{
			int itaStart = -1;
			int boldStart = -1;
			while (text.ContainsAny("<i>", "<b>", "</i>", "</b>", "<I>", "<B>", "</I>", "</B>"))
			{
				var currentTag = text.IndexOfAnyIndCount("<i>", "<b>", "</i>", "</b>", "<I>", "<B>", "</I>", "</B>");
				if (currentTag.Key != -1)
				{
					switch (text.Substring(currentTag.Key, currentTag.Value))
					{
						case "<i>":
						case "<I>":
							itaStart = currentTag.Key;
							text = text.Remove(currentTag.Key, currentTag.Value);
							break;
						case "<b>":
						case "<B>":
							boldStart = currentTag.Key;
							text = text.Remove(currentTag.Key, currentTag.Value);
							break;
						case "</i>":
						case "</I>":
							if (itaStart != -1)
							{
								attributes.Add(new AttributedPart(AttributedPart.ColorizableParts.Italic, extraTextPosition + itaStart, currentTag.Key - itaStart));
							}
							itaStart = -1;
							text = text.Remove(currentTag.Key, currentTag.Value);
							break;
						case "</b>":
						case "</B>":
							if (boldStart != -1)
							{
								attributes.Add(new AttributedPart(AttributedPart.ColorizableParts.Bold, extraTextPosition + boldStart, currentTag.Key - boldStart));
							}
							boldStart = -1;
							text = text.Remove(currentTag.Key, currentTag.Value);
							break;
						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// Returns start and end pairs for one grammar type's abbreviations in text from
		/// startIndex. Patterns with a leading space or "\n" cover mid-text matches, and the
		/// StartsWith checks add matches at the very start of the translation. For the dual gender
		/// "mn.", masculine takes only the "m" and neuter the "n".
		/// </summary>
		private static Dictionary<int, int> GetColoredArticle(string text, int startIndex, GrammarType type, SanDictionaries origin)
		{
			Dictionary<int, int> customColored = null;
			string translationText = text.Remove(0, startIndex);
			switch (type)
			{
				case GrammarType.Masculine:
					customColored = text.AllIndexesOf(startIndex, "\nm.", " m.", " м.", " ч.");
					if (translationText.StartsWith("m.") || translationText.StartsWith("м.") || translationText.StartsWith("ч."))
					{
						customColored.Add(startIndex, startIndex + 2);
					}
					// At the start, "mn." gives masculine only its first character.
					if (translationText.StartsWith("mn."))
					{
						customColored.Add(startIndex, startIndex + 1);
					}
					foreach (var dualInd in text.AllIndexesOf(startIndex, "\nmn.", " mn."))
					{
						// For " mn." or "\nmn.", end minus 2 drops "n." and keeps the separator
						// plus "m".
						customColored.Add(dualInd.Key, dualInd.Value - 2);
					}
					break;
				case GrammarType.Feminine:
					customColored = text.AllIndexesOf(startIndex, "\nf.", " f.", " ж.");
					if (translationText.StartsWith("f.") || translationText.StartsWith("ж."))
					{
						customColored.Add(startIndex, startIndex + 2);
					}
					break;
				case GrammarType.Neuter:
					if (origin == SanDictionaries.Stchoupak)
					{
						// Stchoupak marks neuter as "nt.", so the generic "n." patterns are not
						// used for it.
						customColored = text.AllIndexesOf(startIndex, "\nnt.", " nt.");
						if (translationText.StartsWith("nt."))
						{
							customColored.Add(startIndex, startIndex + 3);
						}
					}
					else
					{
						customColored = text.AllIndexesOf(startIndex, "\nn.", " n.", " с.", " ср.");
						if (translationText.StartsWith("n.") || translationText.StartsWith("с."))
						{
							customColored.Add(startIndex, startIndex + 2);
						}
						if (translationText.StartsWith("ср."))
						{
							customColored.Add(startIndex, startIndex + 3);
						}
						if (translationText.StartsWith("mn."))
						{
							// At the start, "mn." gives neuter the span "n." from offset 1 to 3.
							customColored.Add(startIndex + 1, startIndex + 3);
						}
						foreach (var dualInd in text.AllIndexesOf(startIndex, "\nmn.", " mn."))
						{
							// Neuter takes the "n" of "mn.": start plus 2 skips the leading
							// separator and "m", and end minus 1 stops before the dot.
							customColored.Add(dualInd.Key + 2, dualInd.Value - 1);
						}
					}
					break;
				case GrammarType.Adjective:
					if (origin == SanDictionaries.Stchoupak)
					{
						// Stchoupak adjectives, comparatives and superlatives. The explicit start
						// lengths are "a." 2, "compar." 7 and "sup." 4.
						customColored = text.AllIndexesOf(startIndex, " a.", "adj.", " compar.", " sup.");
						if (translationText.StartsWith("a."))
						{
							customColored.Add(startIndex, startIndex + 2);
						}
						if (translationText.StartsWith("compar."))
						{
							customColored.Add(startIndex, startIndex + 7);
						}
						if (translationText.StartsWith("sup."))
						{
							customColored.Add(startIndex, startIndex + 4);
						}
					}
					else
					{
						// Besides "a." and "adj.", covers "mfn.", the "mf(" … ")n." form,
						// participle abbreviations and the Cyrillic adjective and participle
						// abbreviations.
						customColored = text.AllIndexesOf(startIndex, "mfn.", " a.", "adj.", "mf(", ")n.", "прикм.", "прил.", " pp.", "\npp.", "\na.", "ppp.", "пас.дієпр.док.", "дієприкм.теп.ч.");
						if (translationText.StartsWith("a."))
						{
							customColored.Add(startIndex, startIndex + 2);
						}
						if (translationText.StartsWith("pp."))
						{
							customColored.Add(startIndex, startIndex + 3);
						}
					}
					break;
				case GrammarType.Indeclinable:
					// The trailing space or newline in " ind. " and " ad. " keeps longer words
					// from matching. The explicit start spans cover only "ind" (4 characters,
					// without the trailing space) or "ad." (3).
					customColored = text.AllIndexesOf(startIndex, "\nind.", " ind.\n", " ind. ", "\nad.", " ad. ", "adverb ", "adv.", "присл.");
					if (translationText.StartsWith("ind. "))
					{
						customColored.Add(startIndex, startIndex + 4);
					}
					if (translationText.StartsWith("ad. "))
					{
						customColored.Add(startIndex, startIndex + 3);
					}
					break;
				case GrammarType.Pronoun:
					// Macdonell writes pronouns as "pn."; other dictionaries use "pron." or
					// "prn.", which have no start-of-translation case.
					if (origin == SanDictionaries.Macdonell)
					{
						customColored = text.AllIndexesOf(startIndex, " pn.");
						if (translationText.StartsWith("pn."))
						{
							customColored.Add(startIndex, startIndex + 3);
						}
					}
					else
					{
						customColored = text.AllIndexesOf(startIndex, "pron.", "prn.");
					}
					break;
				default:
					break;
			}
			return customColored;
		}

		/// <summary>
		/// Returns null for null input. Entries are regrouped by the literal Origin string, and
		/// groups keep their first-appearance order. "Monier" translations are undoubled on the
		/// caller's own objects, "Stchoupak" entries are split, and any other origin passes through
		/// unchanged.
		/// </summary>
		public static ObservableCollection<ExtendedWord> GetSimpleArticles(IEnumerable<ExtendedWord> complexCollection)
		{
			if (complexCollection == null)
			{
				return null;
			}

			ObservableCollection<ExtendedWord> ret = new ObservableCollection<ExtendedWord>();
			var grouped = complexCollection.GroupBy(i => i.Origin);
			foreach (var group in grouped)
			{
				switch (group.Key)
				{
					case "Apte":
						foreach (var i in group)
						{
							ret.Add(i);
						}
						break;
					case "Monier":
						foreach (var i in group)
						{
							i.Translation = i.Translation.MonierUndouble();
							ret.Add(i);
						}
						break;
					case "Stchoupak":
						foreach (var i in GetSimpleStchoupakArticles(group))
						{
							ret.Add(i);
						}
						break;
					default:
						foreach (var i in group)
						{
							ret.Add(i);
						}
						break;
				}
			}
			return ret;
		}

		/// <summary>
		/// Splits each translation on blank lines into separate entries. A leading grammar
		/// abbreviation, plus one following space, moves into NounGrammar. The array is tried in
		/// order, so "a. v." wins over "a." for a line starting "a. v.". Example: "m. dieu\n\nf.
		/// déesse" yields one entry with NounGrammar "m." and Translation "dieu", and one with "f."
		/// and "déesse". ArticleWord is not copied to the new entries.
		/// </summary>
		private static ObservableCollection<ExtendedWord> GetSimpleStchoupakArticles(IGrouping<string, ExtendedWord> group)
		{
			ObservableCollection<ExtendedWord> ret = new ObservableCollection<ExtendedWord>();
			string origin = group.Key;
			string[] prefixesGrammar = { "a. v.", "a.", "abs.", "m.", "nt.", "f.", "ag.", "adv.", "dén.", "prép.", "partic.", "compar.", "sup." };
			foreach (var definition in group)
			{
				var splittedTrans = definition.Translation.Split(new string[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var singleTransl in splittedTrans)
				{
					string tempPrefix = null;
					var nTrans = singleTransl;
					if (prefixesGrammar.Any(i => nTrans.StartsWith(i)))
					{
						tempPrefix = prefixesGrammar.First(i => nTrans.StartsWith(i));
						nTrans = nTrans.Remove(0, tempPrefix.Length);
						if (nTrans.StartsWith(" "))
						{
							nTrans = nTrans.Remove(0, 1);
						}
					}

					var newDefinition = new ExtendedWord
					{
						NounGrammar = tempPrefix,
						Translation = nTrans,
						IastWord = definition.IastWord,
						DevaWord = definition.DevaWord,
						Hom = definition.Hom,
						IsCompound = definition.IsCompound,
						Language = definition.Language,
						Origin = origin,
						Parts = definition.Parts,
						Conjugations = definition.Conjugations
					};
					ret.Add(newDefinition);
				}
			}
			return ret;
		}

		/// <summary>
		/// String-keyed cousin of ApplySpecificDictCorrections. It matches origin case-sensitively,
		/// and its Monier branch applies only the paragraph breaks, with no undoubling or diacritic
		/// and stress normalisation. Macdonell gets only the dash replacement, and both Stchoupak
		/// spellings return the text unchanged.
		/// </summary>
		public static string BreakComplexArticle(this string text, string origin)
		{
			switch (origin)
			{
				case "Monier":
					text = text
						.Replace("; to ", ";\n\n!%breakUp\n\nto ")
						.Replace(") to ", ")\n\n!StartVerbTranslations\n\nto ")
						.Replace("), to ", "),\n\n!StartVerbTranslations\n\nto ")
						.Replace(": Caus.", ":\n\nCaus.")
						.Replace("; Caus.", ";\n\nCaus.")
						.Replace(": Pass.", ":\n\nPass.")
						.Replace(": Desid.", ":\n\nDesid.")
						.Replace(": Intens.", ":\n\nIntens.")
						.Replace("; Intens.", ";\n\nIntens.")
						.Replace(")\n\n!StartVerbTranslations\n\nto (", ") to (")
						.Replace(")\n\n!StartVerbTranslations\n\nto be ", ") to be ")
						.Replace("),\n\n!StartVerbTranslations\n\nto be ", "), to be ")
						.Replace("\n\n!%breakUp", "")
						.Replace("\n\n!StartVerbTranslations", "");
					break;
				case "spokensanskrit":
					text = text
						.Replace("m.,n.", "m. n.")
						.Replace("m.f.", "m. f.");
					break;
				case "Macdonell":
					text = text
						.Replace("˚--", "˚—")
						.Replace("--˚", "—˚");
					break;
				case "Stchoupak":
					break;
				case "Sthoupak":
					break;
				default:
					break;
			}
			return text;
		}

		/// <summary>
		/// Returns NounGrammar, or null if it is blank, with the Cyrillic gender forms shortened to
		/// one letter and a dot. These shortened forms are what the StartsWith checks in
		/// GetColoredArticle look for at the start of a translation.
		/// </summary>
		private static object GetWordGrammar(ExtendedWord word)
		{
			string wordGrammar = null;
			if (!string.IsNullOrWhiteSpace(word.NounGrammar))
			{
				wordGrammar = word.NounGrammar.Replace("ч.р.", "ч.")
													 .Replace("м.р.", "м.")
													 .Replace("ж.р.", "ж.")
													 .Replace("с.р.", "с.")
													 .Replace("ср.р.", "с.");
			}
			return wordGrammar;
		}

		/// <summary>
		/// Lowercases the key, so matching ignores case, and maps several spellings to one
		/// dictionary. Unknown keys give Any. A null origin throws when ToLower is called on it.
		/// </summary>
		public static SanDictionaries ToSanDictionary(this string origin)
		{
			switch (origin.ToLower())
			{
				case "monier":
					return SanDictionaries.Monier;
				case "apte":
					return SanDictionaries.Apte;
				case "spokensanskrit":
				case "spoken sanskrit":
					return SanDictionaries.Spoken;
				case "macdonell":
				case "macdonell2":
					return SanDictionaries.Macdonell;
				case "kocherhina":
				case "kochergina":
					return SanDictionaries.Kocherhina;
				case "stchoupak":
				case "sthoupak":
					return SanDictionaries.Stchoupak;
				case "wilson":
					return SanDictionaries.Wilson;
				case "macdonellukr":
					return SanDictionaries.MacdonellUkr;
				default:
					return SanDictionaries.Any;
			}
		}

		/// <summary>
		/// Devanagari verb prefixes, tested with StartsWith against Wilson verb translations to
		/// decide where the "With prefixes:" section begins.
		/// </summary>
		private static string[] SanPrefixes = { "अछ", "अछा", "अति", "अधि", "अनु", "अन्तर्", "अन्तः", "अन्तस्", "अप", "अभि", "अलम्", "अव", "अविस्", "आ", "उद्", "उत्", "उप", "तिरस्", "नि", "निस्", "निः", "परा", "परि", "पुरस्", "पुरः", "प्र", "प्रति", "प्रदुस्", "प्रदुः", "बहिस्", "बहिः", "वि", "विना", "सम्", "सं", "साक्षद्", "साक्षत्" };

		/// <summary>
		/// Collapses a space followed by a doubled single letter, upper- or lowercase. Each Replace
		/// makes one left-to-right pass, so " a a a" becomes " a a", not " a".
		/// </summary>
		public static string MonierUndouble(this string text)
		{
			return text
				.Replace(" A A", " A")
				.Replace(" a a", " a")
				.Replace(" B B", " B")
				.Replace(" b b", " b")
				.Replace(" C C", " C")
				.Replace(" c c", " c")
				.Replace(" D D", " D")
				.Replace(" d d", " d")
				.Replace(" E E", " E")
				.Replace(" e e", " e")
				.Replace(" F F", " F")
				.Replace(" f f", " f")
				.Replace(" G G", " G")
				.Replace(" g g", " g")
				.Replace(" H H", " H")
				.Replace(" h h", " h")
				.Replace(" I I", " I")
				.Replace(" i i", " i")
				.Replace(" J J", " J")
				.Replace(" j j", " j")
				.Replace(" K K", " K")
				.Replace(" k k", " k")
				.Replace(" L L", " L")
				.Replace(" l l", " l")
				.Replace(" M M", " M")
				.Replace(" m m", " m")
				.Replace(" N N", " N")
				.Replace(" n n", " n")
				.Replace(" O O", " O")
				.Replace(" o o", " o")
				.Replace(" P P", " P")
				.Replace(" p p", " p")
				.Replace(" Q Q", " Q")
				.Replace(" q q", " q")
				.Replace(" R R", " R")
				.Replace(" r r", " r")
				.Replace(" S S", " S")
				.Replace(" s s", " s")
				.Replace(" T T", " T")
				.Replace(" t t", " t")
				.Replace(" U U", " U")
				.Replace(" u u", " u")
				.Replace(" V V", " V")
				.Replace(" v v", " v")
				.Replace(" W W", " W")
				.Replace(" w w", " w")
				.Replace(" X X", " X")
				.Replace(" x x", " x")
				.Replace(" Y Y", " Y")
				.Replace(" y y", " y")
				.Replace(" Z Z", " Z")
				.Replace(" z z", " z");
		}
		/// <summary>
		/// Turns digit-coded letters into transliteration characters. Longer codes come first, so
		/// "R2i" becomes "Ṛ" rather than "Ṛi". The last replacement fixes the case of one
		/// abbreviation so it matches "ĀŚvŚr." in the tooltip list.
		/// </summary>
		public static string NormalizeDiacritic(this string text)
		{
			return text
				.Replace("A1", "Ā")
				.Replace("a1", "ā")
				.Replace("a4", "ā")
				.Replace("A7", "Ā")
				.Replace("a7", "ā")
				.Replace("I1", "Ī")
				.Replace("i1", "ī")
				.Replace("i7", "ī")
				.Replace("u1", "ū")
				.Replace("e7", "e")
				.Replace("o7", "o")
				.Replace("n2", "ṇ")
				.Replace("n3", "ṅ")
				.Replace("n5", "ñ")
				.Replace("n6", "ṃ")
				.Replace("m2", "ṃ")
				.Replace("S3", "Ś")
				.Replace("s3", "ś")
				.Replace("R2i", "Ṛ")
				.Replace("R2", "Ṛ")
				.Replace("r2i", "ṛ")
				.Replace("r2", "ṛ")
				.Replace("D2", "Ḍ")
				.Replace("d2", "ḍ")
				.Replace("T2", "Ṭ")
				.Replace("t2", "ṭ")
				.Replace("h2", "ḥ")
				.Replace("ĀšvŠr.", "ĀŠvŠr.")
				.Replace("ĀśvŚr.", "ĀŚvŚr.");
		}

		/// <summary>
		/// A "/" before an independent vowel becomes that vowel plus a stress sign. A virama
		/// followed by such a stressed vowel then merges into the consonant's vowel sign: "क्/अ"
		/// becomes "क्अ॑", then "क॑". A stress sign next to an anusvara ends up removed, and one
		/// before a visarga is moved after it.
		/// </summary>
		public static string NormalizeStress(this string text)
		{
			return text
				.Replace("/अ", "अ॑")
				.Replace("/आ", "आ॑")
				.Replace("/इ", "इ॑")
				.Replace("/ई", "ई॑")
				.Replace("/उ", "उ॑")
				.Replace("/ऊ", "ऊ॑")
				.Replace("/ए", "ए॑")
				.Replace("/ऐ", "ऐ॑")
				.Replace("/ओ", "ओ॑")
				.Replace("/औ", "औ॑")
				.Replace("/ऋ", "ऋ॑")
				.Replace("/ॠ", "ॠ॑")
				.Replace("/ऌ", "ऌ॑")
				.Replace("/ॡ", "ॡ॑")
				.Replace("्अ॑", "॑")
				.Replace("्आ॑", "ा॑")
				.Replace("्इ॑", "ि॑")
				.Replace("्ई॑", "ी॑")
				.Replace("्उ॑", "ु॑")
				.Replace("्ऊ॑", "ू॑")
				.Replace("्ए॑", "े॑")
				.Replace("्ऐ॑", "ै॑")
				.Replace("्ओ॑", "ो॑")
				.Replace("्औ॑", "ौ॑")
				.Replace("्ऋ॑", "ृ॑")
				.Replace("्ॠ॑", "ॄ॑")
				.Replace("्ऌ॑", "ॢ॑")
				.Replace("्ॡ॑", "ॣ॑")
				.Replace("॑ं", "ं॑")
				.Replace("ं॑", "ं")
				.Replace("*ं", "ं*")
				.Replace("॑ः", "ः॑");
		}

		/// <summary>
		/// Drops a stress sign that sits directly before an anusvara.
		/// </summary>
		private static string FixStressAnusvara(this string text)
		{
			return text
				.Replace("॑ं", "ं");
		}

		/// <summary>
		/// Sorts by each entry's position in order, using exact string matches. Origins missing
		/// from order get -1 and so come first. OrderBy is stable, so entries of the same origin
		/// keep their relative order.
		/// </summary>
		public static ObservableCollection<ExtendedWord> ChangeDictOrders(ObservableCollection<ExtendedWord> unorderedWords, string[] order)
		{
			ObservableCollection<ExtendedWord> orderedWords = new ObservableCollection<ExtendedWord>();
			IEnumerable<ExtendedWord> ordered = unorderedWords.OrderBy(x => Array.IndexOf(order, x.Origin));
			ordered.Foreach(w => orderedWords.Add(w));
			return orderedWords;
		}

	}
}
