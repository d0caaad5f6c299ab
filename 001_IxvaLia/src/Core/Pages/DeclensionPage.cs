/*
 * Loads and presents the declension table of a Sanskrit noun or pronoun for one gender. The
 * constructor folds the incoming word to a canonical stem and gender. GetDeclensions turns that
 * stem back into a search form and asks WordsService for the table. For a feminine word with no
 * server forms, it tries a locally built table instead. The rows are then reshaped by
 * GetSimpleDeclensions, and the results land in Declensions and DeclensionLoadStatus, with
 * DeclensionsLoaded raised when an attempt ends. OnLinkClick and Title read the same Name and
 * Gender, and sharing only proceeds after a load reported Finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using System.Linq;
using NorraZo.Core.Services;
using MessageService = IxvaLia.Core.Services.MessageService;

namespace IxvaLia.Core.Pages
{
    public class DeclensionPage : BasePage
    {
        /// <summary>
        /// Created once in the constructor and reused for every load; its IsConnected flag gates
        /// each request.
        /// </summary>
        private WordsService service;

        public string Name { get; set; }
        public SanGenderLatin Gender { get; set; }

        public ObservableCollection<SimpleDeclension> Declensions { get; private set; }
        /// <summary>
        /// Stays null until a load attempt sets it; a response that comes back null leaves it
        /// unchanged.
        /// </summary>
        public LoadStatus? DeclensionLoadStatus { get; private set; }

        /// <summary>
        /// Both helpers receive the raw word, not the normalized one: "अहम्" becomes Name "मद्",
        /// while GetProperGender, seeing "अहम्", keeps the given gender; the switch to Any for that
        /// word happens later in GetDeclensions.
        /// </summary>
        public DeclensionPage(string name, SanGenderLatin gender)
        {
            this.Name = this.GetProperName(name, gender);
            this.Gender = GetProperGender(name, gender);
            this.service = new WordsService();
            EventAnalyst.TrackEvent(SanEvents.OpenDeclensions);
        }

        /// <summary>
        /// Raised on every path out of a load attempt, including the no-connection return and the
        /// finally block, so it is the point at which listeners read Declensions and
        /// DeclensionLoadStatus.
        /// </summary>
        public event EventHandler DeclensionsLoaded;

        public async Task GetDeclensions()
        {
            await Task.Factory.StartNew(async () =>
            {
                // Without a connection the attempt ends at once with status Fail, a no-connection
                // message and the event; the try block is skipped, so IsLoading is never set.
                if (!this.service.IsConnected)
                {
                    this.DeclensionLoadStatus = LoadStatus.Fail;
                    MessageService.ShowNoConnection();
                    this.DeclensionsLoaded?.Invoke(this, EventArgs.Empty);
                    return;
                }

                try
                {
                    this.IsLoading = true;
                    // Each request gets a fresh token source with the page's default timeout;
                    // cancellation surfaces as OperationCanceledException, which is reported below
                    // as a timeout.
                    tokenSource = RecreateTokenSource(tokenSource, defaultTimeout);

                    // Name holds the canonical stem, so it is mapped back to the form the service
                    // searches by, e.g. "मद्" becomes "अहम्"; for that word the gender is forced
                    // to Any before the request.
                    var name = GetNameForSearch(this.Name, this.Gender);
                    if (name.Equals("अहम्"))
                        this.Gender = SanGenderLatin.Any;

                    var declensionsResponse = await this.service.GetDeclension(name,
                                                        TextService.ToShort(this.Gender).ToString(),
                                                        tokenSource.Token);
                    // A null response falls through with no status change, but the finally block
                    // still raises the event.
                    if (declensionsResponse != null)
                    {
                        if (declensionsResponse.Error != null)
                        {
                            this.DeclensionLoadStatus = LoadStatus.Fail;
                            MessageService.ShowAndTrackError(declensionsResponse.Error, this);
                        }
                        else
                        {
                            // The null-conditional chain sends a missing Data, a missing list or
                            // an empty list on to the feminine fallback.
                            if (declensionsResponse?.Data?.DeclDevaList?.Count > 0)
                            {
                                this.Declensions = this.GetSimpleDeclensions(declensionsResponse.Data.DeclDevaList);
                            }
                            else if (this.Gender == SanGenderLatin.Feminine)
                            {
                                // When the service has no forms for a feminine word, Panini builds
                                // a table locally from the feminine form of the search name; the
                                // message tells the user the forms were generated in the app.
                                var feminineForm = TextService.GetFeminineForm(name);

                                // A null Declensions gives a null count, the comparison is false
                                // and its negation true, so the local build runs only when no rows
                                // are already present.
                                if (!(this.Declensions?.Count > 0))
                                {
                                    var declensions = new Panini().GetDeclensions(feminineForm, SanGenderLatin.Feminine);
                                    if (declensions?.DeclDevaList?.Count > 0)
                                    {
                                        this.Declensions = this.GetSimpleDeclensions(declensions.DeclDevaList);
                                        MessageService.ShowMessage("Formed by IxvaLia");
                                    }
                                }
                            }

                            // Finished is set even when neither source produced rows, which is why
                            // OnLinkClick also checks the count.
                            this.DeclensionLoadStatus = LoadStatus.Finished;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    this.DeclensionLoadStatus = LoadStatus.Fail;
                    MessageService.ShowTimeOut();
                }
                catch (Exception ex)
                {
                    this.DeclensionLoadStatus = LoadStatus.Fail;
                    MessageService.ShowAndTrackError(ex, this);
                }
                finally
                {
                    // Runs after success, failure and cancellation alike, clearing the busy flag
                    // before listeners are told.
                    this.IsLoading = false;
                    this.DeclensionsLoaded?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// Builds the table rows: first a header row with a null Case and the three number titles,
        /// then one row per case. Titles and case names follow GrammarScript, while forms follow
        /// PreferableScript. Singular and dual each merge up to three variants through
        /// MakeComplexDeclensionForm; plural merges two and passes null as the third.
        /// </summary>
        protected ObservableCollection<SimpleDeclension> GetSimpleDeclensions(ObservableCollection<DeclDevaList> declensions)
        {
            var result = new ObservableCollection<SimpleDeclension>();
            var singular = Settings.GrammarScript == SanskritScript.Devanagari ? SanNumber.एकवचनम्.ToString() : SanNumberLatin.Singular.ToString();
            var dual = Settings.GrammarScript == SanskritScript.Devanagari ? SanNumber.द्विवचनम्.ToString() : SanNumberLatin.Dual.ToString();
            var plural = Settings.GrammarScript == SanskritScript.Devanagari ? SanNumber.बहुवचनम्.ToString() : SanNumberLatin.Plural.ToString();
            var titlesInfo = new SimpleDeclension { Case = null, Singular = singular, Dual = dual, Plural = plural };
            result.Add(titlesInfo);

            foreach (var declension in declensions)
            {
                // DeclNum is cast straight to the case enum of the chosen script, so it has to be
                // a value both Vibhakti and VibhaktiLatin define.
                var name = Settings.GrammarScript == SanskritScript.Devanagari ? ((Vibhakti)declension.DeclNum).ToString() : ((VibhaktiLatin)declension.DeclNum).ToString();
                var preSingular = TextService.MakeComplexDeclensionForm(declension.Singular, declension.Singular2, declension.Singular3);
                // Forms arrive in Devanagari and are converted to transcription only when the
                // preferred script is not Devanagari.
                var singularForm = Settings.PreferableScript == SanskritScript.Devanagari ? preSingular : TextServices.ToTranscription(preSingular);

                var preDual = TextService.MakeComplexDeclensionForm(declension.Dual, declension.Dual2, declension.Dual3);
                var dualForm = Settings.PreferableScript == SanskritScript.Devanagari ? preDual : TextServices.ToTranscription(preDual);

                var prePlural = TextService.MakeComplexDeclensionForm(declension.Plural, declension.Plural2, null);
                var pluralForm = Settings.PreferableScript == SanskritScript.Devanagari ? prePlural : TextServices.ToTranscription(prePlural);

                // A vocative row whose three forms are all null or empty after conversion is
                // dropped; rows for other cases are kept even when empty.
                if (declension.DeclNum == (int)VibhaktiLatin.Vocative && string.IsNullOrEmpty(singularForm) && string.IsNullOrEmpty(dualForm) && string.IsNullOrEmpty(pluralForm))
                    continue;

                var item = new SimpleDeclension { Case = name, Singular = singularForm, Dual = dualForm, Plural = pluralForm };

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Only the exact strings "मद्" and "त्वम्" switch the gender to Any; every other word
        /// keeps the given gender.
        /// </summary>
        private SanGenderLatin GetProperGender(string name, SanGenderLatin gender)
        {
            if (name.Equals("मद्") || name.Equals("त्वम्"))
                return SanGenderLatin.Any;

            return gender;
        }

        /// <summary>
        /// Folds inflected or variant forms onto one stem, testing the groups in order and taking
        /// the first match, e.g. "सा" becomes "तद्" and "अयम्" becomes "इदम्". A word outside these
        /// groups that ends in "न्त्" loses the two code units "न्" before the final "त्", so
        /// "...न्त्" becomes "...त्"; the Length check keeps Substring in range. Only when nothing
        /// else matched does a feminine gender strip the feminine suffix.
        /// </summary>
        private string GetProperName(string name, SanGenderLatin gender)
        {
            var result = name;
            if (name.Equals("अहम्") || name.Equals("अहं") || name.Equals("मद्") || name.Equals("मत्") || name.Equals("अस्मद्") || name.Equals("अस्मत्"))
                result = "मद्";
            else if (name.Equals("त्वम्") || name.Equals("त्वं") || name.Equals("त्वद्") || name.Equals("त्वत्") || name.Equals("युष्मद्") || name.Equals("युष्मत्"))
                result = "त्वद्";
            else if (name.Equals("सः") || name.Equals("तद्") || name.Equals("तत्") || name.Equals("सा"))
                result = "तद्";
            else if (name.Equals("एषः") || name.Equals("एषा") || name.Equals("एतत्"))
                result = "एतद्";
            else if (name.Equals("अयम्") || name.Equals("इयम्"))
                result = "इदम्";
            else if (name.Equals("असौ"))
                result = "अदस्";
            else if (name.Equals("कः") || name.Equals("का") || name.Equals("क"))
                result = "किम्";
            else if (name.Equals("यः") || name.Equals("या"))
                result = "यद्";
            else if (name.Equals("अन्यत्") || name.Equals("अन्य") || name.Equals("अन्यः") || name.Equals("अन्या"))
                result = "अन्यद्";
            else if (name.Length > 3 && name.Substring(name.Length - 4, 4).Equals("न्त्"))
                result = name.Remove(name.Length - 4, 2);
            else if (gender == SanGenderLatin.Feminine) //if word is not pronoun, but feminine, we remove potential feminine suffix
                result = TextService.GetFeminineForm(name);

            return result;
        }

        /// <summary>
        /// Reverses GetProperName for the request by mapping a stem to the search form for the
        /// gender, e.g. "तद्" with Any gives "स" and with Feminine gives "सा". "मद्" maps whatever
        /// the gender; any other stem, or a gender other than Any or Feminine, is sent unchanged.
        /// </summary>
        protected string GetNameForSearch(string visibleName, SanGenderLatin gender)
        {
            var fullWord = visibleName;
            if (visibleName.Equals("मद्"))
                fullWord = "अहम्";
            else if (visibleName.Equals("तद्") && gender == SanGenderLatin.Any)
                fullWord = "स";
            else if (visibleName.Equals("तद्") && gender == SanGenderLatin.Feminine)
                fullWord = "सा";
            else if (visibleName.Equals("एतद्"))
            {
                if (gender == SanGenderLatin.Any)
                    fullWord = "एष";

                if (gender == SanGenderLatin.Feminine)
                    fullWord = "एषा";
            }
            else if (visibleName.Equals("इदम्"))
            {
                if (gender == SanGenderLatin.Any)
                    fullWord = "अयम्";

                if (gender == SanGenderLatin.Feminine)
                    fullWord = "इयम्";
            }
            else if (visibleName.Equals("अदस्"))
            {
                if (gender == SanGenderLatin.Any || gender == SanGenderLatin.Feminine)
                    fullWord = "असौ";
            }
            else if (visibleName.Equals("किम्"))
            {
                if (gender == SanGenderLatin.Any)
                    fullWord = "क";

                if (gender == SanGenderLatin.Feminine)
                    fullWord = "का";
            }
            else if (visibleName.Equals("यद्"))
            {
                if (gender == SanGenderLatin.Any)
                    fullWord = "य";

                if (gender == SanGenderLatin.Feminine)
                    fullWord = "या";
            }
            else if (visibleName.Equals("अन्यद्"))
            {
                if (gender == SanGenderLatin.Any)
                    fullWord = "अन्य";

                if (gender == SanGenderLatin.Feminine)
                    fullWord = "अन्या";
            }

            return fullWord;
        }

        /// <summary>
        /// An async void method, so callers cannot await it; completion is passed as both callbacks
        /// to ShareService. The query carries the normalized Name and the short gender. Nothing is
        /// shared, and completion is not called, unless the last load Finished with at least one
        /// row and a link was formed.
        /// </summary>
        public async void OnLinkClick(Action completion)
        {
            Logger.Info("OnLinkClick");
            if (this.DeclensionLoadStatus == LoadStatus.Finished)
            {
                if (Declensions?.Count > 0)
                {
                    var title = LinkService.GetDeclensionTitle(this.Name, this.Gender);
                    var description = LinkService.GetDeclensionDescription(this.Declensions);
                    var dataLink = string.Format("word={0}&gender={1}", this.Name, this.Gender.ToShort());
                    var link = await LinkService.FormDynamicLink("declensions", dataLink, title, description);
                    if (link != null)
                        ShareService.ShareUrl(link, completion, completion);
                }
            }
        }

        /// <summary>
        /// Joins the name, the upper-cased short gender and the app name with "◦" separators,
        /// transcribing the name when the preferred script is not Devanagari; an empty Name gives
        /// just the app name.
        /// </summary>
        public string Title
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Name))
                {
                    var name = Settings.PreferableScript == SanskritScript.Devanagari ?
                        $"{this.Name}  ◦  {this.Gender.ToShort().ToString().ToUpper()}  ◦  IxvaLia" : $"{TextServices.ToTranscription(this.Name)}  ◦  {this.Gender.ToShort().ToString().ToUpper()}  ◦  IxvaLia";
                    return name;
                }
                return "IxvaLia";
            }
        }
    }
}
