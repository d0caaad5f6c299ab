/*
 * Builds titles, short text descriptions and shareable dynamic links for article, declension and
 * conjugation pages. The title and description helpers only build strings, with article and
 * conjugation descriptions limited to about 400 characters. FormDynamicLink records a share event
 * through EventAnalyst, then hands link creation to a platform IDeepLinkExtension. The logger and
 * that extension are both resolved from DependencyService when the class is first used, so their
 * registrations must exist before any member of LinkService is touched.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using IxvaLia.Core.Interfaces;
using IxvaLia.Core.Models;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Services;

namespace IxvaLia.Core.Services
{
    public static class LinkService
    {
        static readonly ILogger Logger = NorraZo.Core.Services.DependencyService.Resolve<ILogger>().GetCurrentClassLogger();

        public const string webHost = "https://dictionary.example";
        const string dynamicLinkServer = "https://links.example";
        const string iosBundle = "com.example.dictionary";
        const string androidBundle = "com.example.dictionarypro";
        const string socialIconLink = "http://images.example/img/Lotus_Dark.png";

        /// <summary>
        /// Set once in the static constructor and used only by FormDynamicLink.
        /// </summary>
        static IDeepLinkExtension linkExtension;

        /// <summary>
        /// Static field initializers run before this body, so Logger is resolved first and the deep
        /// link extension second.
        /// </summary>
        static LinkService()
        {
            linkExtension = NorraZo.Core.Services.DependencyService.Resolve<IDeepLinkExtension>();
        }

        public static string GetArticlesTitle(string word)
        {
            return $"Dictionary articles for word {word}";
        }

        /// <summary>
        /// The gender is appended by its enum name unless it is Any; a word W with a non-Any gender
        /// G gives "Declension of word W G".
        /// </summary>
        public static string GetDeclensionTitle(string word, SanGenderLatin gender)
        {
            var result = $"Declension of word {word}";
            if (gender != SanGenderLatin.Any){ result += $" {gender}"; }
            return result;
        }

        /// <summary>
        /// The class number is always included; the conjugation type name is added only when it is
        /// not Normal. Group 1 with Normal gives "Conjugation of word W in cl.1".
        /// </summary>
        public static string GetConjugationTitle(string word, int group, SanConjugationTypeLatin conjugation)
        {
            var result = $"Conjugation of word {word} in cl.{group}";
            if (conjugation != SanConjugationTypeLatin.Normal) { result += $" in {conjugation}"; }
            return result;
        }

        /// <summary>
        /// Returns null for null or empty input, and otherwise at most the first 400 characters,
        /// cut without regard to word boundaries.
        /// </summary>
        public static string GetArticlesDescription(string articles)
        {
            string result = null;
            if (!string.IsNullOrEmpty(articles))
            {
                if (articles.Length > 400)
                {
                    result = articles.Substring(0, 400);
                }
                else
                {
                    result = articles;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes one line per entry with a non-empty Case, holding singular, dual and plural
        /// separated by three spaces; the case name itself is not written. A null or empty
        /// collection gives an empty string, and there is no length limit.
        /// </summary>
        public static string GetDeclensionDescription(ObservableCollection<SimpleDeclension> declensions)
        {
            var result = "";
            if (declensions?.Count > 0)
            {
                for (int i = 0; i < declensions.Count; i++)
                {
                    SimpleDeclension decl = declensions[i];
                    if (!string.IsNullOrEmpty(decl.Case))
                    {
                        result += $"{decl.Singular}   {decl.Dual}   {decl.Plural}\n";
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lists tenses, then participles, then indeclinables, each as a header line followed by
        /// its forms. The 400-character limit is tested only before starting a tense, voice,
        /// participle group or indeclinable group. A group that starts below the limit is written
        /// in full, so the result can exceed 400 characters.
        /// </summary>
        public static string GetConjugationDescription(SimpleConjugations conjList)
        {
            var result = "";
            if (conjList?.ConjugationsList?.Count > 0)
            {
                // Voices are visited in the order Active, Middle, Passive, and within each voice
                // the persons in the order third, second, first.
                for (int tn = 0; tn < conjList.ConjugationsList.Count; tn++)
                {
                    if (result.Length > 400) break;
                    ConjugationTense genericTense = conjList.ConjugationsList[tn];
                    // The tense header is written when any voice exists, even if none of its
                    // voices has persons.
                    if (genericTense.Active != null || genericTense.Middle != null || genericTense.Passive != null)
                    {
                        result += $"{genericTense.Tense}\n";
                    }

                    for (int vn = 0; vn < 3; vn++)
                    {
                        if (result.Length > 400) break;
                        ConjugationVoice genericTenseGenericVoice = null;
                        switch (vn)
                        {
                            case 0:
                                genericTenseGenericVoice = genericTense.Active;
                                break;
                            case 1:
                                genericTenseGenericVoice = genericTense.Middle;
                                break;
                            case 2:
                                genericTenseGenericVoice = genericTense.Passive;
                                break;
                        }

                        if (genericTenseGenericVoice != null)
                        {
                            if (genericTenseGenericVoice.ThirdPerson != null ||
                                genericTenseGenericVoice.SecondPerson != null ||
                                genericTenseGenericVoice.FirstPerson != null)
                            {
                                result += $"{genericTenseGenericVoice.Voice}\n";
                            }

                            ConjugationPerson genericVoicePerson = null;
                            for (int pn = 0; pn < 3; pn++)
                            {
                                switch (pn)
                                {
                                    case 0:
                                        genericVoicePerson = genericTenseGenericVoice.ThirdPerson;
                                        break;
                                    case 1:
                                        genericVoicePerson = genericTenseGenericVoice.SecondPerson;
                                        break;
                                    case 2:
                                        genericVoicePerson = genericTenseGenericVoice.FirstPerson;
                                        break;
                                }
                                // Each present person becomes one line of its non-empty singular,
                                // dual and plural forms, each followed by a space, such as "a b c
                                // " and a newline.
                                if (genericVoicePerson != null)
                                {
                                    if (!string.IsNullOrEmpty(genericVoicePerson.Singular))
                                    {
                                        result += $"{genericVoicePerson.Singular} ";
                                    }
                                    if (!string.IsNullOrEmpty(genericVoicePerson.Dual))
                                    {
                                        result += $"{genericVoicePerson.Dual} ";
                                    }
                                    if (!string.IsNullOrEmpty(genericVoicePerson.Plural))
                                    {
                                        result += $"{genericVoicePerson.Plural} ";
                                    }
                                    result += "\n";
                                }
                            }
                            // A blank line separates voices; it is added for any non-null voice,
                            // even one with no persons.
                            result += "\n";
                        }
                    }
                }
            }

            if (conjList?.Participles?.Count > 0)
            {
                for (int p = 0; p < conjList.Participles.Count; p++)
                {
                    if (result.Length > 400) break;
                    ConjugationParticiple participle = conjList.Participles[p];

                    if (participle.Forms?.Count() > 0)
                    {
                        // Underscores in the enum name become spaces, so a value named X_Y prints
                        // as "X Y".
                        result += $"{participle.ParticipleType.ToString().Replace("_", " ")}\n";
                    }

                    for (int pf = 0; pf < participle.Forms?.Count(); pf++)
                    {
                        ConjugationParticipleForm participleForm = participle.Forms[pf];
                        // A participle form line is written only when both the masculine-neuter
                        // and feminine forms are present, as "M | F".
                        if (participleForm != null && !string.IsNullOrEmpty(participleForm.MasculineNeuter) && !string.IsNullOrEmpty(participleForm.Feminine))
                        {
                            result += $"{participleForm.MasculineNeuter} | {participleForm.Feminine}\n";
                        }
                    }
                }
                // One blank line follows the whole participle section, and it is added even after
                // an early break.
                result += "\n";
            }

            if (conjList?.Indeclinables?.Count > 0)
            {
                for (int i = 0; i < conjList.Indeclinables.Count; i++)
                {
                    if (result.Length > 400) break;
                    ConjugationIndeclinable indeclinableGroup = conjList.Indeclinables[i];

                    if (indeclinableGroup.Forms.Count() > 0)
                    {
                        result += $"{indeclinableGroup.IndeclinableTitle}\n";
                    }

                    for (int f = 0; f < indeclinableGroup.Forms.Count(); f++)
                    {
                        var indeclinableForm = indeclinableGroup.Forms[f];
                        if (!string.IsNullOrEmpty(indeclinableForm))
                        {
                            result += $"{indeclinableForm}\n";
                        }
                    }
                }
            }

            // Strips every trailing newline left by the section separators, so the description
            // ends on its last form.
            while (result.EndsWith("\n"))
            {
                result = result.Remove(result.Length - 1);
            }

            return result;
        }

        /// <summary>
        /// Logs the request, then tracks DeepLinkShared with a Type parameter equal to pageType
        /// with its first character upper-cased, so "article" becomes "Article". An empty pageType
        /// makes First() throw before any link is requested. The platform extension receives the
        /// fixed host, link server, iOS bundle and icon constants, with null as the fourth
        /// argument, and its task is returned without awaiting.
        /// </summary>
        public static Task<System.Uri> FormDynamicLink(string pageType, string parameters, string socialTitle, string socialDescription)
        {
            Logger.Info("FormDynamicLink page: " + pageType + ", parameters: " + parameters);

            EventAnalyst.TrackEvent(SanEvents.DeepLinkShared, new System.Collections.Generic.Dictionary<string, string> { { "Type", pageType.First().ToString().ToUpper() + pageType.Substring(1) } });

            return linkExtension.FormDynamicLink(webHost, dynamicLinkServer, iosBundle, null, pageType, parameters, socialTitle, socialDescription, socialIconLink);
        }
    }
}
