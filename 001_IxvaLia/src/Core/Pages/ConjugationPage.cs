/*
 * Loads the conjugation tables of one verb, for one class number and conjugation type, from
 * WordsService, and turns the reply into display models in the scripts chosen in Settings. The
 * constructor stores the word, class and type. GetConjugations then runs the request on a
 * background task, sets ConjugationLoadStatus and raises ConjugationsLoaded when the attempt ends.
 * The reply is reshaped into tenses with voices and persons, participles, and indeclinables.
 * OnConjugationButtonClick reloads the tables for another type, and OnLinkClick shares a link
 * built from the loaded state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using NorraZo.Core.Services;
using MessageService = IxvaLia.Core.Services.MessageService;

namespace IxvaLia.Core.Pages
{
    public class ConjugationPage : BasePage
    {
        /// <summary>
        /// Raised at the end of every load attempt: success, service error, timeout, other
        /// exception or no connection. Also raised right after a type change resets the status, so
        /// listeners should read ConjugationLoadStatus and Conjugations when it fires.
        /// </summary>
        public event EventHandler ConjugationsLoaded;
        /// <summary>
        /// Created only by the constructor that takes a word; the parameterless constructor leaves
        /// it null, so GetConjugations needs the other constructor.
        /// </summary>
        WordsService service;

        public string Word { get; set; }
        public int Group { get; set; }
        public SanConjugationTypeLatin Type { get; set; }
        /// <summary>
        /// Null means no finished attempt yet, or a type change has just reset it; Fail or Finished
        /// are set by GetConjugations.
        /// </summary>
        public LoadStatus? ConjugationLoadStatus { get; private set; }
        /// <summary>
        /// Replaced only when the reply contains the requested class; otherwise the earlier object
        /// stays after Clear.
        /// </summary>
        public SimpleConjugations Conjugations { get; private set; }
        public string Title
        {
            get
            {
                if (!String.IsNullOrEmpty(Word))
                {
                    if (Settings.PreferableScript == SanskritScript.Devanagari)
                        return $"{Word}  ◦  cl.{Group}  ◦  IxvaLia";
                    else
                        return $"{Word.ToTranscription()}  ◦  cl.{Group}  ◦  IxvaLia";
                }
                return "IxvaLia";
            }
        }

        public ConjugationPage() { }

        public ConjugationPage(string word, int group, SanConjugationTypeLatin conjugationType = SanConjugationTypeLatin.Normal)
        {
            Word = word;
            Group = group;
            Type = conjugationType;
            service = new WordsService();
            // Each page built with a word records an OpenConjugations analytics event.
            EventAnalyst.TrackEvent(SanEvents.OpenConjugations);
        }

        public Task GetConjugations()
        {
            Logger.Info("GetConjugations");
            // The returned task wraps the async lambda, so it completes when the lambda first
            // yields; ConjugationsLoaded is the signal that loading has ended.
            return Task.Factory.StartNew(async () =>
            {
                // Clears any earlier result before the request; on the first load nothing is set
                // and this is skipped.
                Conjugations?.Clear();
                // This branch is outside the try/finally, so it must set the status and raise
                // ConjugationsLoaded itself.
                if (!service.IsConnected)
                {
                    Logger.Warn("No connection");
                    ConjugationLoadStatus = LoadStatus.Fail;
                    MessageService.ShowNoConnection();
                    ConjugationsLoaded?.Invoke(this, EventArgs.Empty);
                    return;
                }
                try
                {
                    IsLoading = true;
                    // A fresh token source for each request, so cancelling this token lands in the
                    // OperationCanceledException handler below and shows a timeout.
                    tokenSource = RecreateTokenSource(tokenSource, defaultTimeout);
                    // The stored Word is passed through ToProperVerbForm only for the request; the
                    // title and share link keep the stored form.
                    var conjugations = await service.GetConjugation(TextService.ToProperVerbForm(Word), Group, Type, tokenSource.Token);
                    // A null reply sets no status; the status keeps its earlier value, and the
                    // finally block still clears IsLoading and raises the event.
                    if (conjugations != null)
                    {
                        // Returning here still runs the finally block, so IsLoading is reset and
                        // listeners are notified.
                        if (conjugations.Error != null)
                        {
                            ConjugationLoadStatus = LoadStatus.Fail;
                            MessageService.ShowAndTrackError(conjugations.Error, this);
                            return;
                        }
                        else if (conjugations.Data?.Count > 0)
                        {
                            // When no row carries the requested class, only the classes that are
                            // present are reported. For example, classes 1 and 10 give
                            // "Conjugations available for class 1, 10", and Conjugations is left
                            // unchanged.
                            if (!conjugations.Data.Any(i => i.ConjDevaList.Any(j => j.Clas.Equals(Group))))
                            {
                                var availableClasses = conjugations.Data.SelectMany(i => i.ConjDevaList).Select(i => i.Clas).Distinct().ToList();
                                if (availableClasses.Count > 0)
                                {
                                    var message = "Conjugations available for class";
                                    for(int j = 0; j < availableClasses.Count; j++)
                                    {
                                        message += (j > 0 ? "," : "" ) + " " + availableClasses[j].ToString();
                                    }
                                    
                                    MessageService.ShowMessage(message);
                                }

                            }
                            else
                                Conjugations = GetSimpleConjugations(conjugations.Data, Word, Group);
                        }
                        // Also reached when Data is empty or the class was missing, so Finished
                        // does not by itself mean Conjugations holds this word's tables.
                        ConjugationLoadStatus = LoadStatus.Finished;
                    }
                }
                catch (OperationCanceledException)
                {
                    ConjugationLoadStatus = LoadStatus.Fail;
                    MessageService.ShowTimeOut();
                }
                catch (Exception e)
                {
                    ConjugationLoadStatus = LoadStatus.Fail;
                    MessageService.ShowAndTrackError(e, this);
                }
                finally
                {
                    IsLoading = false;
                    ConjugationsLoaded?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// The caller has already checked that some list holds a row for groupNumber, which First
        /// needs in order not to throw. Rows are de-duplicated by ConjugationComparer, and the
        /// participles and indeclinables are filtered to the same class.
        /// </summary>
        SimpleConjugations GetSimpleConjugations(ObservableCollection<ConjugationList> conjugationLists, string word, int groupNumber)
        {
            var conjugationList = conjugationLists.First(i => i.ConjDevaList.Any(j => j.Clas.Equals(groupNumber)));
            var groupConjugations = conjugationList.ConjDevaList.Distinct(new ConjugationComparer());
            var indeclinablesSource = conjugationList.IndeclinableDevaList.Where(i => i.Clas.Equals(groupNumber));
            var conjugations = new SimpleConjugations()
            {
                Word = word,
                Group = groupNumber,
                ConjugationsList = GetConjugationsByTense(groupConjugations),
                Participles = GetSimpleParticiples(conjugationList.Participles.Where(i => i.Group.Equals(groupNumber))),
                Indeclinables = GetSimpleIndeclinables(indeclinablesSource),
            };

            return conjugations;
        }

        /// <summary>
        /// Groups rows by Form, and each group becomes one entry. The Form key must name a
        /// SanVerbIndeclinable member, or Enum.Parse throws into the caller's general catch. Titles
        /// follow GrammarScript, and forms follow PreferableScript after ApplyVerbCorrections.
        /// </summary>
        ObservableCollection<ConjugationIndeclinable> GetSimpleIndeclinables(IEnumerable<IndeclinableDevaList> unsortedIndeclinables)
        {
            var indeclinables = new ObservableCollection<ConjugationIndeclinable>();
            foreach (var unsortedGroup in unsortedIndeclinables.GroupBy(i => i.Form))
            {
                if (unsortedGroup.Count() > 0)
                {
                    var firstIndeclinable = unsortedGroup.First();
                    var indecl = new ConjugationIndeclinable
                    {
                        Group = firstIndeclinable.Clas,
                        Type = (SanVerbIndeclinable)Enum.Parse(typeof(SanVerbIndeclinable), unsortedGroup.Key),
                        IndeclinableTitle = Settings.GrammarScript == SanskritScript.Devanagari ? unsortedGroup.Key : TextService.GetIndeclVerbFormLatin(unsortedGroup.Key),
                        Forms = Settings.PreferableScript == SanskritScript.Devanagari ? unsortedGroup.Select(i => TextService.ApplyVerbCorrections(i.Word)).ToArray() :
                                    unsortedGroup.Select(i => TextService.ApplyVerbCorrections(i.Word).ToTranscription()).ToArray(),
                    };

                    indeclinables.Add(indecl);
                }
            }
            return indeclinables;
        }

        /// <summary>
        /// Groups participles by the full name of their form, and the key, with spaces turned into
        /// underscores, must parse as SanParticipleLatin. ConjugationType and Group are taken from
        /// the first row of each group.
        /// </summary>
        ObservableCollection<ConjugationParticiple> GetSimpleParticiples(IEnumerable<Participle> unsortedParticiples)
        {
            var unsortedGroups = unsortedParticiples.GroupBy(i => TextService.GetFullVerbFormName(i.ParticipleName)).ToList();
            var preparedParticiples = new ObservableCollection<ConjugationParticiple>();

            foreach (var unsortedGroup in unsortedGroups)
            {
                var totalForms = unsortedGroup.Count();
                if (totalForms != 0)
                {
                    var firstParticiple = unsortedGroup.First();
                    var participle = new ConjugationParticiple
                    {
                        ConjugationType = TextService.GetSanConjugationTypeLatin
                            ((SanConjugationType)Enum.Parse(typeof(SanConjugationType), firstParticiple.ConjugationType)),
                        Group = firstParticiple.Group,
                        ParticipleType = (SanParticipleLatin)Enum.Parse(typeof(SanParticipleLatin), unsortedGroup.Key.Replace(" ", "_")),
                        Forms = new ObservableCollection<ConjugationParticipleForm>()
                    };
                    // The Devanagari title casts the Latin enum value to SanParticiple, so the two
                    // enums must keep matching values. In the name, "___" becomes " / " and each
                    // remaining "_" becomes a space.
                    participle.ParticipleTitle = Settings.GrammarScript == SanskritScript.Devanagari ?
                        ((SanParticiple)participle.ParticipleType).ToString().Replace("___", " / ").Replace("_", " ") : unsortedGroup.Key;

                    var sortedParticiples = unsortedGroup.OrderBy(i => i.Noun);
                    // Rows are taken in chunks of three after sorting by Noun; integer division
                    // drops any leftover rows, so 7 rows give 2 chunks.
                    var numberOfSpecificForms = totalForms / 3;
                    var participleFormsList = new List<string[]>();
                    for (int i = 0; i < numberOfSpecificForms; i++)
                    {
                        // Each chunk is ordered by Gender descending and keeps only distinct
                        // nouns, so a chunk can hold fewer than three strings.
                        var part = sortedParticiples.Skip(i * 3).Take(3).OrderByDescending(j => j.Gender).Select(j => j.Noun).Distinct().ToArray();
                        participleFormsList.Add(part);
                    }
                    // 0 - first noun, 1 - second noun
                    for (int i = 0; i < participleFormsList.Count(); i++)
                    {
                        var forms = participleFormsList.ElementAt(i);
                        // Index 0 fills MasculineNeuter and index 1 fills Feminine, so each chunk
                        // needs at least two distinct nouns.
                        var noun1 = forms[0];
                        var noun2 = forms[1];
                        noun1 = TextService.ApplyVerbCorrections(noun1);
                        noun2 = TextService.ApplyVerbCorrections(noun2);
                        var form = new ConjugationParticipleForm
                        {
                            MasculineNeuter = Settings.PreferableScript == SanskritScript.Devanagari ? noun1 : noun1.ToTranscription(),
                            Feminine = Settings.PreferableScript == SanskritScript.Devanagari ? noun2 : noun2.ToTranscription(),
                        };
                        participle.Forms.Add(form);
                    }
                    preparedParticiples.Add(participle);
                }
            }
            return preparedParticiples;
        }

        /// <summary>
        /// Builds a two-level grouping, tense then voice, keyed by the Devanagari strings. For
        /// example, rows for one tense in both active and middle voice give one ConjugationTense
        /// with Active and Middle set.
        /// </summary>
        ObservableCollection<ConjugationTense> GetConjugationsByTense(IEnumerable<ConjDevaList> unsortedList)
        {
            var sortedGroups = unsortedList.GroupBy(conj => conj.Tense)
                    .SelectMany(tenseGroup => tenseGroup.GroupBy(conj => conj.Voice),
                        (tenseGroup, voiceGroup) => new { tenseGroup, voiceGroup })
                    .GroupBy(a => a.tenseGroup.Key, a => a.voiceGroup)
                    .ToList();

            var conjugations = new ObservableCollection<ConjugationTense>();

            foreach (var tenseGroup in sortedGroups)
            {
                // An empty or unknown tense shows a message and is skipped, while the other tenses
                // are still built.
                if (String.IsNullOrEmpty(tenseGroup.Key) || !TextService.SanTenses.Contains(tenseGroup.Key))
                {
                    MessageService.ShowMessage($"Tense {tenseGroup.Key} is not recognized");
                    continue;
                }

                var tense = new ConjugationTense();
                // The Latin tense name with spaces turned into underscores must match a
                // SanTenseLatin member, or Enum.Parse throws.
                tense.Tense = (SanTenseLatin)Enum.Parse(typeof(SanTenseLatin), TextService.GetTenseLatin(tenseGroup.Key).Replace(" ", "_"));
                tense.TenseTitle = Settings.GrammarScript == SanskritScript.Devanagari ? tenseGroup.Key : TextService.GetTenseLatin(tenseGroup.Key);
                foreach (var voiceGroup in tenseGroup)
                {
                    var preparedVoice = new ConjugationVoice();
                    foreach (var person in voiceGroup)
                    {
                        // Each number joins up to four variant fields through
                        // MakeComplexConjugationForm before corrections and any transcription.
                        var singular = TextService.ApplyVerbCorrections(TextService.MakeComplexConjugationForm(person.Singular, person.Singular2, person.Singular3, person.Singular4));
                        var dual = TextService.ApplyVerbCorrections(TextService.MakeComplexConjugationForm(person.Dual, person.Dual2, person.Dual3, person.Dual4));
                        var plural = TextService.ApplyVerbCorrections(TextService.MakeComplexConjugationForm(person.Plural, person.Plural2, person.Plural3, person.Plural4));

                        var conjugationPerson = new ConjugationPerson
                        {
                            Singular = (Settings.PreferableScript == SanskritScript.Devanagari ? singular : singular.ToTranscription()),
                            Dual = (Settings.PreferableScript == SanskritScript.Devanagari ? dual : dual.ToTranscription()),
                            Plural = (Settings.PreferableScript == SanskritScript.Devanagari ? plural : plural.ToTranscription())
                        };

                        // प्रथम maps to Third, मध्यम to Second and उत्तम to First. Any other value
                        // is dropped, and a repeated person overwrites the earlier one.
                        switch (person.Person)
                        {
                            case "प्रथम":
                                conjugationPerson.Person = SanPersonLatin.Third;
                                conjugationPerson.PersonTitle = Settings.GrammarScript == SanskritScript.Devanagari ? SanPerson.प्रथम.ToString() : SanPersonLatin.Third.ToString();
                                preparedVoice.ThirdPerson = conjugationPerson;
                                break;
                            case "मध्यम":
                                conjugationPerson.Person = SanPersonLatin.Second;
                                conjugationPerson.PersonTitle = Settings.GrammarScript == SanskritScript.Devanagari ? SanPerson.मध्यम.ToString() : SanPersonLatin.Second.ToString();
                                preparedVoice.SecondPerson = conjugationPerson;
                                break;
                            case "उत्तम":
                                conjugationPerson.Person = SanPersonLatin.First;
                                conjugationPerson.PersonTitle = Settings.GrammarScript == SanskritScript.Devanagari ? SanPerson.उत्तम.ToString() : SanPersonLatin.First.ToString();
                                preparedVoice.FirstPerson = conjugationPerson;
                                break;
                        }
                    }
                    // Only the three listed voice keys are kept; another key builds a voice that
                    // is never attached to the tense.
                    switch (voiceGroup.Key)
                    {
                        case "परस्मैपदे":
                            preparedVoice.Voice = SanVoiceLatin.Active;
                            preparedVoice.VoiceTitle = Settings.GrammarScript == SanskritScript.Devanagari ? SanVoice.परस्मैपदे.ToString() : SanVoiceLatin.Active.ToString();
                            tense.Active = preparedVoice;
                            break;
                        case "आत्मनेपदे":
                            preparedVoice.Voice = SanVoiceLatin.Middle;
                            preparedVoice.VoiceTitle = Settings.GrammarScript == SanskritScript.Devanagari ? SanVoice.आत्मनेपदे.ToString() : SanVoiceLatin.Middle.ToString();
                            tense.Middle = preparedVoice;
                            break;
                        case "कर्मणि":
                            preparedVoice.Voice = SanVoiceLatin.Passive;
                            preparedVoice.VoiceTitle = Settings.GrammarScript == SanskritScript.Devanagari ? SanVoice.कर्मणि.ToString() : SanVoiceLatin.Passive.ToString();
                            tense.Passive = preparedVoice;
                            break;
                    }
                }
                conjugations.Add(tense);
            }
            return conjugations;
        }

        /// <summary>
        /// Choosing the current type does nothing. Otherwise the status is reset to null and
        /// listeners are notified before the reload, so the view can clear itself; the reload is
        /// started without awaiting it.
        /// </summary>
        public void OnConjugationButtonClick(SanConjugationTypeLatin type)
        {
            if (Type == type)
                return;

            Type = type;
            ConjugationLoadStatus = null;
            ConjugationsLoaded?.Invoke(this, EventArgs.Empty);
            GetConjugations();
        }

        /// <summary>
        /// Acts only after a Finished load. The query carries the word, the class and the
        /// lowercased type name, for example word=X&amp;group=4&amp;type=normal. Completion is
        /// passed as both share callbacks, and when no link is formed nothing is shared and
        /// completion is not called.
        /// </summary>
        public async void OnLinkClick(Action completion)
        {
            Logger.Info("OnLinkClick");
            if (ConjugationLoadStatus == LoadStatus.Finished)
            {
                var title = LinkService.GetConjugationTitle(Word, Group, Type);
                var desc = LinkService.GetConjugationDescription(Conjugations);

                var query = $"word={Word}&group={Group}&type={Type.ToString().ToLower()}";
                var link = await LinkService.FormDynamicLink("conjugations", query, title, desc);
                if (link != null)
                {
                    ShareService.ShareUrl(link, completion, completion);
                }
            }
        }
    }
}
