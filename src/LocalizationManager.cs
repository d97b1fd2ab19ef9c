/*
 * Turns dotted text keys such as "print.title" into user-facing strings in one of seven languages,
 * using one static table that maps each AppLanguage value to its own dictionary of key-to-text
 * entries. The selected language is process-wide state held in a single static field. T reads that
 * field on every call, so a change affects only strings looked up afterwards. TF adds
 * string.Format on top of T for texts with placeholders, and GetLanguageDisplayName resolves
 * language names through T. A lookup falls back from the selected language to English and then to
 * the key itself, and a missing key never makes it throw.
 */
using System.Collections.Generic;

namespace sytevik
{
    /// <summary>
    /// Holds no instance state: every member is static, so the whole process has one selected
    /// language and every caller sees the same table. The static field initializers, including the
    /// large table below, run once before the first member of the class is used. If the outer table
    /// initializer throws, for example because a language is added twice with the Add-style braces,
    /// the type fails to initialize and every later access raises TypeInitializationException.
    /// </summary>
    public static class LocalizationManager
    {
        /// <summary>
        /// Starts as English, so any text requested before a language is chosen comes out in
        /// English. This is the only mutable state in the class; no code writes to the table after
        /// initialization.
        /// </summary>
        private static AppLanguage _currentLanguage = AppLanguage.English;

        /// <summary>
        /// Gets or sets the language that T and everything built on it use. The property is a bare
        /// wrapper. It does not check that the value has a table, raises no change notification and
        /// does not refresh strings already handed out. Text captured before a change keeps its old
        /// language until the caller looks it up again.
        /// </summary>
        public static AppLanguage CurrentLanguage
        {
            // Reads the field directly and consults nothing else, so the getter returns the last
            // value set, or English if nothing was ever set.
            get => _currentLanguage;
            // Accepts any AppLanguage value, including an integer cast to AppLanguage that names
            // no member. Such a value has no entry in _translations, so T falls back to English
            // for every key, and GetLanguageDisplayName reports it through its default branch as
            // English.
            set => _currentLanguage = value;
        }

        /// <summary>
        /// Resolves a key in three steps: the table of the current language, then the English
        /// table, then the key itself as the visible text. Keys are compared ordinally and
        /// case-sensitively, because the inner dictionaries use the default string comparer, so
        /// "Label.Language" misses every table and comes back unchanged. Example with
        /// CurrentLanguage set to German: "button.print" returns "Drucken", a key present only in
        /// the English table returns its English text, and "foo.bar", present nowhere, returns
        /// "foo.bar".
        /// </summary>
        public static string T(string key)
        {
            // Null, empty and whitespace-only keys stop here. Besides giving blank text, this
            // guard keeps a null key away from Dictionary.TryGetValue, which throws
            // ArgumentNullException for a null key.
            if (string.IsNullOrWhiteSpace(key))
            {
                // Returns the empty string, not the key, so a blank key gives a blank label rather
                // than visible whitespace. TF with such a key then formats an empty string and
                // also gives empty text, whatever arguments it gets.
                return "";
            }

            // Both lookups must succeed. The outer one finds the table for the selected language
            // and the inner one finds the key in that table. If the outer lookup fails, the &&
            // skips the inner call, which would otherwise run on a null table, and control goes on
            // to the English step.
            if (_translations.TryGetValue(_currentLanguage, out var languageTexts) &&
                languageTexts.TryGetValue(key, out var translated))
            {
                // Returns the stored text as is, including any {0}-style placeholders. Only TF
                // fills them in, so T("label.trialStatus") with English selected shows "trial
                // license ({0} days)" with the braces visible.
                return translated;
            }

            // Only the English table is used as the second step. A key present only in some other
            // language is never used for a third language.
            if (_translations.TryGetValue(AppLanguage.English, out var englishTexts) &&
                englishTexts.TryGetValue(key, out var english))
            {
                // Reached only when the selected language's table lacks the key, or that language
                // has no table at all. The English text then appears inside an otherwise
                // translated screen, which shows that an entry is missing from that language's
                // table.
                return english;
            }

            // Last resort: the raw key becomes the display text. When CurrentLanguage is English,
            // this point is reached after the English table has been probed twice with the same
            // miss, which costs only a second lookup. A returned key with no braces passes through
            // TF unchanged, but a stray { or } in an unknown key makes string.Format throw
            // FormatException.
            return key;
        }

        /// <summary>
        /// Looks up a format string through T and fills its numbered placeholders from args, for
        /// texts such as "label.trialStatus" and "msg.loading.measureMessages". The caller must
        /// pass at least as many arguments as the highest placeholder index in the selected text
        /// plus one; extra arguments are ignored. Example in English:
        /// TF("msg.loading.measureMessages", 3, 10) gives "Measuring messages... 3 / 10", and
        /// TF("label.trialStatus", 12) gives "trial license (12 days)".
        /// </summary>
        public static string TF(string key, params object[] args)
        {
            // string.Format throws FormatException when the text uses an index past the end of
            // args. For example, TF("msg.loading.measureMessages", 3) supplies {0} but not {1}. It
            // also throws when a stored text has unbalanced braces. Numbers and dates in args are
            // formatted with the thread's current culture, not with CurrentLanguage, so separators
            // and digit grouping follow that culture rather than the chosen interface language.
            return string.Format(T(key), args);
        }

        /// <summary>
        /// Returns the label for a language by mapping the enum value to its "language.*" key and
        /// resolving that key through T. In the shown tables, each language.* entry holds the same
        /// flag and native name in all seven tables. The result therefore does not change when
        /// CurrentLanguage changes; German is shown as "🇩🇪 Deutsch" in every language. Translating
        /// these names would only need edits to the tables, not to this method.
        /// </summary>
        public static string GetLanguageDisplayName(AppLanguage language)
        {
            // Each case maps one AppLanguage member to its key. The key strings must match the
            // table keys exactly, because a typo would make T return the key itself as the display
            // name.
            switch (language)
            {
                case AppLanguage.German:
                    // Like every case, this resolves through T. If the current table lacked
                    // "language.german", the English table's entry would be used, and if both
                    // lacked it the raw key would be displayed.
                    return T("language.german");
                case AppLanguage.French:
                    return T("language.french");
                case AppLanguage.Italian:
                    return T("language.italian");
                case AppLanguage.Dutch:
                    return T("language.dutch");
                case AppLanguage.Portuguese:
                    return T("language.portuguese");
                case AppLanguage.Spanish:
                    return T("language.spanish");
                // English has no case of its own. It is handled here together with any value
                // outside the listed members, such as an integer cast to AppLanguage, and both get
                // the English name. A newly added enum member also lands here and is labelled as
                // English until it gets its own case.
                default:
                    // Resolves "language.english" through T like the other cases, so the current
                    // table's entry is used when present and the English table's entry otherwise.
                    return T("language.english");
            }
        }

        /// <summary>
        /// Builds a new list on every call, so a caller may sort, filter or change it without
        /// affecting other callers or later calls. The list is kept separately from both the switch
        /// above and the _translations table, and nothing checks that they agree. Adding a language
        /// means adding it here, giving it a case in GetLanguageDisplayName and a table in
        /// _translations. A language listed here without a table still works but shows English text
        /// through the fallback in T.
        /// </summary>
        public static List<AppLanguage> GetSupportedLanguages()
        {
            // Callers receive the languages in this order: English first, then German, French,
            // Italian, Dutch, Portuguese and Spanish. The same sequence is used for the tables in
            // _translations, but no code in this class depends on the two orders matching.
            return new List<AppLanguage>
            {
                AppLanguage.English,
                AppLanguage.German,
                AppLanguage.French,
                AppLanguage.Italian,
                AppLanguage.Dutch,
                AppLanguage.Portuguese,
                AppLanguage.Spanish
            };
        }

        /// <summary>
        /// Maps each language to a flat dictionary from dotted keys to display text. The prefix
        /// before the first dot groups related texts: language names, labels, buttons, filters,
        /// view sizes, printing, status lines, dialogs, messages, loading progress, context entries
        /// and blocking screens. Inner entries use indexer initializers, so a key written twice in
        /// one table silently keeps the last value. The outer entries use Add, so a language
        /// written twice throws during type initialization. Texts holding {0} or {1} are formatted
        /// by TF and must keep the same placeholder indices in every language.
        /// </summary>
        private static readonly Dictionary<AppLanguage, Dictionary<string, string>> _translations
            = new Dictionary<AppLanguage, Dictionary<string, string>>
            {
                {
                    AppLanguage.English, new Dictionary<string, string>
                    {
                        ["language.english"] = "🇬🇧 English",
                        ["language.german"] = "🇩🇪 Deutsch",
                        ["language.french"] = "🇫🇷 Français",
                        ["language.italian"] = "🇮🇹 Italiano",
                        ["language.dutch"] = "🇳🇱 Nederlands",
                        ["language.portuguese"] = "🇵🇹 Português",
                        ["language.spanish"] = "🇪🇸 Español",

                        ["label.language"] = "Language:",
                        ["label.source"] = "Source:",
                        ["label.myName"] = "My name:",
                        ["label.search"] = "Search:",
                        ["label.viewMode"] = "View:",
                        ["label.page"] = "Page",
                        ["label.pages"] = "Pages",
                        ["label.items"] = "Items",
                        ["label.noSearchText"] = "No search text",
                        ["label.searchOnlyInAll"] = "Search only in All",
                        ["label.noResults"] = "No results",
                        ["label.noResultsForFilter"] = "No results were found for this filter.",
                        ["label.welcomeTitle"] = "sytevik",
                        ["label.welcomeText"] = "Choose an extracted folder or a WhatsApp zip export.",
                        ["label.trialStatus"] = "trial license ({0} days)",

                        ["button.openFolder"] = "Choose folder",
                        ["button.openZip"] = "Choose ZIP",
                        ["button.reload"] = "Reload",
                        ["button.go"] = "Go",
                        ["button.searchPrev"] = "Previous",
                        ["button.searchNext"] = "Next",
                        ["button.stopSearch"] = "Stop search",
                        ["button.print"] = "Print",

                        ["filter.all"] = "All",
                        ["filter.photos"] = "Photos",
                        ["filter.videos"] = "Videos",
                        ["filter.audio"] = "Voice messages",
                        ["filter.other"] = "Other",

                        ["view.small"] = "Small",
                        ["view.normal"] = "Normal",
                        ["view.large"] = "Large",

                        ["print.title"] = "Print to PDF",
                        ["print.allMessages"] = "All messages",
                        ["print.currentPage"] = "Current page",
                        ["print.pageRange"] = "From page to page",
                        ["print.from"] = "From",
                        ["print.to"] = "to",
                        ["print.ok"] = "OK",
                        ["print.cancel"] = "Cancel",
                        ["print.currentPageLabel"] = "Current page:",
                        ["print.invalidPageNumbers"] = "Enter valid page numbers.",
                        ["print.invalidPageRange"] = "Invalid page range.",

                        ["status.folderLoaded"] = "Folder loaded",
                        ["status.zipLoaded"] = "ZIP loaded",
                        ["status.messagesLoaded"] = "messages loaded",
                        ["status.loadError"] = "Load error",

                        ["dialog.chooseFolderDescription"] = "Choose the folder with the exported WhatsApp chat",
                        ["dialog.chooseZipTitle"] = "Choose the WhatsApp ZIP file",
                        ["dialog.savePdfTitle"] = "Save PDF",

                        ["msg.fileNotFound"] = "File not found.",
                        ["msg.copyFailed"] = "Copy failed.",
                        ["msg.saveAsFailed"] = "Save as failed.",
                        ["msg.chooseSourceFirst"] = "Please choose a folder or zip file first.",
                        ["msg.sourceMissing"] = "The selected source no longer exists.",
                        ["msg.noMessagesToPrint"] = "There are no messages to print.",
                        ["msg.pdfSaved"] = "PDF saved.",
                        ["msg.pdfFailed"] = "Failed to generate PDF.",
                        ["msg.printFailed"] = "Printing failed.",

                        ["title.error"] = "Error",

                        ["context.open"] = "Open",
                        ["context.copy"] = "Copy",
                        ["context.saveAs"] = "Save as...",
                        ["context.goToChat"] = "Go to chat message",

                        ["msg.loading.checkFolder"] = "Checking folder...",
                        ["msg.loading.extractZip"] = "Extracting ZIP...",
                        ["msg.loading.loadChat"] = "Loading chat...",
                        ["msg.loading.prepareMedia"] = "Preparing media...",
                        ["msg.loading.buildLayout"] = "Calculating layout...",
                        ["msg.loading.buildView"] = "Building view...",
                        ["msg.loading.preparePdf"] = "Preparing PDF...",
                        ["msg.loading.capturePage"] = "Capturing page...",
                        ["msg.loading.generatePdf"] = "Generating PDF...",
                        ["msg.loading.buildPrintDocument"] = "Building print document...",
                        ["msg.loading.buildMessageItems"] = "Preparing messages...",
                        ["msg.loading.buildPages"] = "Building pages...",
                        ["msg.loading.buildSearchResults"] = "Building search results...",
                        ["msg.loading.renderView"] = "Rendering view...",
                        ["msg.loading.measureMessages"] = "Measuring messages... {0} / {1}",
                        ["msg.loading.rebuildAfterResize"] = "Window resized, rebuilding the view...",
                        ["msg.loading.measureMessagesShort"] = "Measuring messages again...",
                        ["msg.resizeRebuildFailed"] = "Rebuilding after resizing the window failed.",

                        ["blocking.trialExpired.windowTitle"] = "Trial license expired",
                        ["blocking.trialExpired.title"] = "Trial license expired",
                        ["blocking.trialExpired.line1"] = "Your 30-day trial license has expired.",
                        ["blocking.trialExpired.line2"] = "To continue using the application, you need to purchase a user license.",
                        ["blocking.trialExpired.button"] = "Buy license",

                        ["blocking.unsupported.windowTitle"] = "Program no longer supported",
                        ["blocking.unsupported.title"] = "Program no longer supported",
                        ["blocking.unsupported.line1"] = "This version of the program is no longer supported.",
                        ["blocking.unsupported.line2"] = "Visit our website and download the latest version.",
                        ["blocking.unsupported.button"] = "Go to website"
                    }
                },
                {
                    AppLanguage.German, new Dictionary<string, string>
                    {
                        ["language.english"] = "🇬🇧 English",
                        ["language.german"] = "🇩🇪 Deutsch",
                        ["language.french"] = "🇫🇷 Français",
                        ["language.italian"] = "🇮🇹 Italiano",
                        ["language.dutch"] = "🇳🇱 Nederlands",
                        ["language.portuguese"] = "🇵🇹 Português",
                        ["language.spanish"] = "🇪🇸 Español",

                        ["label.language"] = "Sprache:",
                        ["label.source"] = "Quelle:",
                        ["label.myName"] = "Mein Name:",
                        ["label.search"] = "Suchen:",
                        ["label.viewMode"] = "Ansicht:",
                        ["label.page"] = "Seite",
                        ["label.pages"] = "Seiten",
                        ["label.items"] = "Elemente",
                        ["label.noSearchText"] = "Kein Suchtext",
                        ["label.searchOnlyInAll"] = "Suche nur in Alle",
                        ["label.noResults"] = "Keine Ergebnisse",
                        ["label.noResultsForFilter"] = "Für diesen Filter wurden keine Ergebnisse gefunden.",
                        ["label.welcomeTitle"] = "sytevik",
                        ["label.welcomeText"] = "Wählen Sie einen entpackten Ordner oder einen WhatsApp-ZIP-Export.",
                        ["label.trialStatus"] = "Testlizenz ({0} Tage)",

                        ["button.openFolder"] = "Ordner wählen",
                        ["button.openZip"] = "ZIP wählen",
                        ["button.reload"] = "Neu laden",
                        ["button.go"] = "Gehe zu",
                        ["button.searchPrev"] = "Zurück",
                        ["button.searchNext"] = "Weiter",
                        ["button.stopSearch"] = "Suche beenden",
                        ["button.print"] = "Drucken",

                        ["filter.all"] = "Alle",
                        ["filter.photos"] = "Fotos",
                        ["filter.videos"] = "Videos",
                        ["filter.audio"] = "Sprachnachrichten",
                        ["filter.other"] = "Sonstiges",

                        ["view.small"] = "Klein",
                        ["view.normal"] = "Normal",
                        ["view.large"] = "Groß",

                        ["print.title"] = "Als PDF drucken",
                        ["print.allMessages"] = "Alle Nachrichten",
                        ["print.currentPage"] = "Aktuelle Seite",
                        ["print.pageRange"] = "Von Seite bis Seite",
                        ["print.from"] = "Von",
                        ["print.to"] = "bis",
                        ["print.ok"] = "OK",
                        ["print.cancel"] = "Abbrechen",
                        ["print.currentPageLabel"] = "Aktuelle Seite:",
                        ["print.invalidPageNumbers"] = "Geben Sie gültige Seitenzahlen ein.",
                        ["print.invalidPageRange"] = "Ungültiger Seitenbereich.",

                        ["status.folderLoaded"] = "Ordner geladen",
                        ["status.zipLoaded"] = "ZIP geladen",
                        ["status.messagesLoaded"] = "Nachrichten geladen",
                        ["status.loadError"] = "Fehler beim Laden",

                        ["dialog.chooseFolderDescription"] = "Wählen Sie den Ordner mit dem exportierten WhatsApp-Chat",
                        ["dialog.chooseZipTitle"] = "Wählen Sie die WhatsApp-ZIP-Datei",
                        ["dialog.savePdfTitle"] = "PDF speichern",

                        ["msg.fileNotFound"] = "Datei nicht gefunden.",
                        ["msg.copyFailed"] = "Kopieren fehlgeschlagen.",
                        ["msg.saveAsFailed"] = "Speichern unter fehlgeschlagen.",
                        ["msg.chooseSourceFirst"] = "Bitte wählen Sie zuerst einen Ordner oder eine ZIP-Datei.",
                        ["msg.sourceMissing"] = "Die gewählte Quelle existiert nicht mehr.",
                        ["msg.noMessagesToPrint"] = "Es gibt keine Nachrichten zum Drucken.",
                        ["msg.pdfSaved"] = "PDF gespeichert.",
                        ["msg.pdfFailed"] = "PDF-Erstellung fehlgeschlagen.",
                        ["msg.printFailed"] = "Drucken fehlgeschlagen.",

                        ["title.error"] = "Fehler",

                        ["context.open"] = "Öffnen",
                        ["context.copy"] = "Kopieren",
                        ["context.saveAs"] = "Speichern unter...",
                        ["context.goToChat"] = "Zur Chatnachricht",

                        ["msg.loading.checkFolder"] = "Ordner wird geprüft...",
                        ["msg.loading.extractZip"] = "ZIP wird entpackt...",
                        ["msg.loading.loadChat"] = "Chat wird geladen...",
                        ["msg.loading.prepareMedia"] = "Medien werden vorbereitet...",
                        ["msg.loading.buildLayout"] = "Layout wird berechnet...",
                        ["msg.loading.buildView"] = "Ansicht wird aufgebaut...",
                        ["msg.loading.preparePdf"] = "PDF wird vorbereitet...",
                        ["msg.loading.capturePage"] = "Seite wird erfasst...",
                        ["msg.loading.generatePdf"] = "PDF wird erstellt...",
                        ["msg.loading.buildPrintDocument"] = "Druckdokument wird erstellt...",
                        ["msg.loading.buildMessageItems"] = "Nachrichten werden vorbereitet...",
                        ["msg.loading.buildPages"] = "Seiten werden erstellt...",
                        ["msg.loading.buildSearchResults"] = "Suchergebnisse werden erstellt...",
                        ["msg.loading.renderView"] = "Ansicht wird gerendert...",
                        ["msg.loading.measureMessages"] = "Nachrichten werden gemessen... {0} / {1}",
                        ["msg.loading.rebuildAfterResize"] = "Fenster geändert, Ansicht wird neu aufgebaut...",
                        ["msg.loading.measureMessagesShort"] = "Nachrichten werden neu gemessen...",
                        ["msg.resizeRebuildFailed"] = "Neuaufbau nach Ändern der Fenstergröße fehlgeschlagen.",

                        ["blocking.trialExpired.windowTitle"] = "Testlizenz abgelaufen",
                        ["blocking.trialExpired.title"] = "Testlizenz abgelaufen",
                        ["blocking.trialExpired.line1"] = "Ihre 30-Tage-Testlizenz ist abgelaufen.",
                        ["blocking.trialExpired.line2"] = "Um die Anwendung weiter zu verwenden, müssen Sie eine Benutzerlizenz erwerben.",
                        ["blocking.trialExpired.button"] = "Lizenz kaufen",

                        ["blocking.unsupported.windowTitle"] = "Programm wird nicht mehr unterstützt",
                        ["blocking.unsupported.title"] = "Programm wird nicht mehr unterstützt",
                        ["blocking.unsupported.line1"] = "Diese Programmversion wird nicht mehr unterstützt.",
                        ["blocking.unsupported.line2"] = "Besuchen Sie unsere Website und laden Sie die neueste Version herunter.",
                        ["blocking.unsupported.button"] = "Zur Website"
                    }
                },
                {
                    AppLanguage.French, new Dictionary<string, string>
                    {
                        ["language.english"] = "🇬🇧 English",
                        ["language.german"] = "🇩🇪 Deutsch",
                        ["language.french"] = "🇫🇷 Français",
                        ["language.italian"] = "🇮🇹 Italiano",
                        ["language.dutch"] = "🇳🇱 Nederlands",
                        ["language.portuguese"] = "🇵🇹 Português",
                        ["language.spanish"] = "🇪🇸 Español",

                        ["label.language"] = "Langue :",
                        ["label.source"] = "Source :",
                        ["label.myName"] = "Mon nom :",
                        ["label.search"] = "Rechercher :",
                        ["label.viewMode"] = "Affichage :",
                        ["label.page"] = "Page",
                        ["label.pages"] = "Pages",
                        ["label.items"] = "Éléments",
                        ["label.noSearchText"] = "Aucun texte de recherche",
                        ["label.searchOnlyInAll"] = "Recherche uniquement dans Tout",
                        ["label.noResults"] = "Aucun résultat",
                        ["label.noResultsForFilter"] = "Aucun résultat trouvé pour ce filtre.",
                        ["label.welcomeTitle"] = "sytevik",
                        ["label.welcomeText"] = "Choisissez un dossier extrait ou une exportation ZIP WhatsApp.",
                        ["label.trialStatus"] = "licence d’essai ({0} jours)",

                        ["button.openFolder"] = "Choisir dossier",
                        ["button.openZip"] = "Choisir ZIP",
                        ["button.reload"] = "Recharger",
                        ["button.go"] = "Aller",
                        ["button.searchPrev"] = "Précédent",
                        ["button.searchNext"] = "Suivant",
                        ["button.stopSearch"] = "Arrêter recherche",
                        ["button.print"] = "Imprimer",

                        ["filter.all"] = "Tout",
                        ["filter.photos"] = "Photos",
                        ["filter.videos"] = "Vidéos",
                        ["filter.audio"] = "Messages vocaux",
                        ["filter.other"] = "Autres",

                        ["view.small"] = "Petit",
                        ["view.normal"] = "Normal",
                        ["view.large"] = "Grand",

                        ["print.title"] = "Imprimer en PDF",
                        ["print.allMessages"] = "Tous les messages",
                        ["print.currentPage"] = "Page actuelle",
                        ["print.pageRange"] = "De la page à la page",
                        ["print.from"] = "De",
                        ["print.to"] = "à",
                        ["print.ok"] = "OK",
                        ["print.cancel"] = "Annuler",
                        ["print.currentPageLabel"] = "Page actuelle :",
                        ["print.invalidPageNumbers"] = "Entrez des numéros de page valides.",
                        ["print.invalidPageRange"] = "Plage de pages invalide.",

                        ["status.folderLoaded"] = "Dossier chargé",
                        ["status.zipLoaded"] = "ZIP chargé",
                        ["status.messagesLoaded"] = "messages chargés",
                        ["status.loadError"] = "Erreur de chargement",

                        ["dialog.chooseFolderDescription"] = "Choisissez le dossier contenant le chat WhatsApp exporté",
                        ["dialog.chooseZipTitle"] = "Choisissez le fichier ZIP WhatsApp",
                        ["dialog.savePdfTitle"] = "Enregistrer le PDF",

                        ["msg.fileNotFound"] = "Fichier introuvable.",
                        ["msg.copyFailed"] = "La copie a échoué.",
                        ["msg.saveAsFailed"] = "Échec de l'enregistrement sous.",
                        ["msg.chooseSourceFirst"] = "Choisissez d'abord un dossier ou un fichier ZIP.",
                        ["msg.sourceMissing"] = "La source sélectionnée n'existe plus.",
                        ["msg.noMessagesToPrint"] = "Il n'y a aucun message à imprimer.",
                        ["msg.pdfSaved"] = "PDF enregistré.",
                        ["msg.pdfFailed"] = "La génération du PDF a échoué.",
                        ["msg.printFailed"] = "L'impression a échoué.",

                        ["title.error"] = "Erreur",

                        ["context.open"] = "Ouvrir",
                        ["context.copy"] = "Copier",
                        ["context.saveAs"] = "Enregistrer sous...",
                        ["context.goToChat"] = "Aller au message",

                        ["msg.loading.checkFolder"] = "Vérification du dossier...",
                        ["msg.loading.extractZip"] = "Extraction du ZIP...",
                        ["msg.loading.loadChat"] = "Chargement du chat...",
                        ["msg.loading.prepareMedia"] = "Préparation des médias...",
                        ["msg.loading.buildLayout"] = "Calcul de la mise en page...",
                        ["msg.loading.buildView"] = "Construction de l'affichage...",
                        ["msg.loading.preparePdf"] = "Préparation du PDF...",
                        ["msg.loading.capturePage"] = "Capture de la page...",
                        ["msg.loading.generatePdf"] = "Génération du PDF...",
                        ["msg.loading.buildPrintDocument"] = "Construction du document d'impression...",
                        ["msg.loading.buildMessageItems"] = "Préparation des messages...",
                        ["msg.loading.buildPages"] = "Création des pages...",
                        ["msg.loading.buildSearchResults"] = "Création des résultats de recherche...",
                        ["msg.loading.renderView"] = "Rendu de l'affichage...",
                        ["msg.loading.measureMessages"] = "Mesure des messages... {0} / {1}",
                        ["msg.loading.rebuildAfterResize"] = "Fenêtre redimensionnée, reconstruction de l'affichage...",
                        ["msg.loading.measureMessagesShort"] = "Nouvelle mesure des messages...",
                        ["msg.resizeRebuildFailed"] = "La reconstruction après le redimensionnement de la fenêtre a échoué.",

                        ["blocking.trialExpired.windowTitle"] = "Licence d’essai expirée",
                        ["blocking.trialExpired.title"] = "Licence d’essai expirée",
                        ["blocking.trialExpired.line1"] = "Votre licence d’essai de 30 jours a expiré.",
                        ["blocking.trialExpired.line2"] = "Pour continuer à utiliser l’application, vous devez acheter une licence utilisateur.",
                        ["blocking.trialExpired.button"] = "Acheter une licence",

                        ["blocking.unsupported.windowTitle"] = "Programme non pris en charge",
                        ["blocking.unsupported.title"] = "Programme non pris en charge",
                        ["blocking.unsupported.line1"] = "Cette version du programme n’est plus prise en charge.",
                        ["blocking.unsupported.line2"] = "Visitez notre site web et téléchargez la dernière version.",
                        ["blocking.unsupported.button"] = "Aller au site web"
                    }
                },
                {
                    AppLanguage.Italian, new Dictionary<string, string>
                    {
                        ["language.english"] = "🇬🇧 English",
                        ["language.german"] = "🇩🇪 Deutsch",
                        ["language.french"] = "🇫🇷 Français",
                        ["language.italian"] = "🇮🇹 Italiano",
                        ["language.dutch"] = "🇳🇱 Nederlands",
                        ["language.portuguese"] = "🇵🇹 Português",
                        ["language.spanish"] = "🇪🇸 Español",

                        ["label.language"] = "Lingua:",
                        ["label.source"] = "Origine:",
                        ["label.myName"] = "Il mio nome:",
                        ["label.search"] = "Cerca:",
                        ["label.viewMode"] = "Visualizzazione:",
                        ["label.page"] = "Pagina",
                        ["label.pages"] = "Pagine",
                        ["label.items"] = "Elementi",
                        ["label.noSearchText"] = "Nessun testo di ricerca",
                        ["label.searchOnlyInAll"] = "Ricerca solo in Tutto",
                        ["label.noResults"] = "Nessun risultato",
                        ["label.noResultsForFilter"] = "Nessun risultato trovato per questo filtro.",
                        ["label.welcomeTitle"] = "sytevik",
                        ["label.welcomeText"] = "Scegli una cartella estratta o un'esportazione ZIP di WhatsApp.",
                        ["label.trialStatus"] = "licenza di prova ({0} giorni)",

                        ["button.openFolder"] = "Scegli cartella",
                        ["button.openZip"] = "Scegli ZIP",
                        ["button.reload"] = "Ricarica",
                        ["button.go"] = "Vai",
                        ["button.searchPrev"] = "Precedente",
                        ["button.searchNext"] = "Successivo",
                        ["button.stopSearch"] = "Ferma ricerca",
                        ["button.print"] = "Stampa",

                        ["filter.all"] = "Tutto",
                        ["filter.photos"] = "Foto",
                        ["filter.videos"] = "Video",
                        ["filter.audio"] = "Messaggi vocali",
                        ["filter.other"] = "Altro",

                        ["view.small"] = "Piccolo",
                        ["view.normal"] = "Normale",
                        ["view.large"] = "Grande",

                        ["print.title"] = "Stampa in PDF",
                        ["print.allMessages"] = "Tutti i messaggi",
                        ["print.currentPage"] = "Pagina corrente",
                        ["print.pageRange"] = "Da pagina a pagina",
                        ["print.from"] = "Da",
                        ["print.to"] = "a",
                        ["print.ok"] = "OK",
                        ["print.cancel"] = "Annulla",
                        ["print.currentPageLabel"] = "Pagina corrente:",
                        ["print.invalidPageNumbers"] = "Inserisci numeri di pagina validi.",
                        ["print.invalidPageRange"] = "Intervallo di pagine non valido.",

                        ["status.folderLoaded"] = "Cartella caricata",
                        ["status.zipLoaded"] = "ZIP caricato",
                        ["status.messagesLoaded"] = "messaggi caricati",
                        ["status.loadError"] = "Errore di caricamento",

                        ["dialog.chooseFolderDescription"] = "Scegli la cartella con la chat WhatsApp esportata",
                        ["dialog.chooseZipTitle"] = "Scegli il file ZIP di WhatsApp",
                        ["dialog.savePdfTitle"] = "Salva PDF",

                        ["msg.fileNotFound"] = "File non trovato.",
                        ["msg.copyFailed"] = "Copia non riuscita.",
                        ["msg.saveAsFailed"] = "Salvataggio non riuscito.",
                        ["msg.chooseSourceFirst"] = "Scegli prima una cartella o un file ZIP.",
                        ["msg.sourceMissing"] = "La fonte selezionata non esiste più.",
                        ["msg.noMessagesToPrint"] = "Non ci sono messaggi da stampare.",
                        ["msg.pdfSaved"] = "PDF salvato.",
                        ["msg.pdfFailed"] = "Generazione PDF non riuscita.",
                        ["msg.printFailed"] = "Stampa non riuscita.",

                        ["title.error"] = "Errore",

                        ["context.open"] = "Apri",
                        ["context.copy"] = "Copia",
                        ["context.saveAs"] = "Salva con nome...",
                        ["context.goToChat"] = "Vai al messaggio",

                        ["msg.loading.checkFolder"] = "Controllo cartella...",
                        ["msg.loading.extractZip"] = "Estrazione ZIP...",
                        ["msg.loading.loadChat"] = "Caricamento chat...",
                        ["msg.loading.prepareMedia"] = "Preparazione media...",
                        ["msg.loading.buildLayout"] = "Calcolo layout...",
                        ["msg.loading.buildView"] = "Creazione visualizzazione...",
                        ["msg.loading.preparePdf"] = "Preparazione PDF...",
                        ["msg.loading.capturePage"] = "Acquisizione pagina...",
                        ["msg.loading.generatePdf"] = "Generazione PDF...",
                        ["msg.loading.buildPrintDocument"] = "Creazione documento di stampa...",
                        ["msg.loading.buildMessageItems"] = "Preparazione dei messaggi...",
                        ["msg.loading.buildPages"] = "Creazione delle pagine...",
                        ["msg.loading.buildSearchResults"] = "Creazione dei risultati di ricerca...",
                        ["msg.loading.renderView"] = "Rendering della visualizzazione...",
                        ["msg.loading.measureMessages"] = "Misurazione dei messaggi... {0} / {1}",
                        ["msg.loading.rebuildAfterResize"] = "Finestra ridimensionata, ricostruzione della visualizzazione...",
                        ["msg.loading.measureMessagesShort"] = "Nuova misurazione dei messaggi...",
                        ["msg.resizeRebuildFailed"] = "Ricostruzione dopo il ridimensionamento della finestra non riuscita.",

                        ["blocking.trialExpired.windowTitle"] = "Licenza di prova scaduta",
                        ["blocking.trialExpired.title"] = "Licenza di prova scaduta",
                        ["blocking.trialExpired.line1"] = "La tua licenza di prova di 30 giorni è scaduta.",
                        ["blocking.trialExpired.line2"] = "Per continuare a utilizzare l'applicazione, è necessario acquistare una licenza utente.",
                        ["blocking.trialExpired.button"] = "Acquista licenza",

                        ["blocking.unsupported.windowTitle"] = "Programma non più supportato",
                        ["blocking.unsupported.title"] = "Programma non più supportato",
                        ["blocking.unsupported.line1"] = "Questa versione del programma non è più supportata.",
                        ["blocking.unsupported.line2"] = "Visita il nostro sito web e scarica l'ultima versione.",
                        ["blocking.unsupported.button"] = "Vai al sito web"
                    }
                },
                {
                    AppLanguage.Dutch, new Dictionary<string, string>
                    {
                        ["language.english"] = "🇬🇧 English",
                        ["language.german"] = "🇩🇪 Deutsch",
                        ["language.french"] = "🇫🇷 Français",
                        ["language.italian"] = "🇮🇹 Italiano",
                        ["language.dutch"] = "🇳🇱 Nederlands",
                        ["language.portuguese"] = "🇵🇹 Português",
                        ["language.spanish"] = "🇪🇸 Español",

                        ["label.language"] = "Taal:",
                        ["label.source"] = "Bron:",
                        ["label.myName"] = "Mijn naam:",
                        ["label.search"] = "Zoeken:",
                        ["label.viewMode"] = "Weergave:",
                        ["label.page"] = "Pagina",
                        ["label.pages"] = "Pagina's",
                        ["label.items"] = "Items",
                        ["label.noSearchText"] = "Geen zoektekst",
                        ["label.searchOnlyInAll"] = "Zoeken alleen in Alles",
                        ["label.noResults"] = "Geen resultaten",
                        ["label.noResultsForFilter"] = "Voor dit filter zijn geen resultaten gevonden.",
                        ["label.welcomeTitle"] = "sytevik",
                        ["label.welcomeText"] = "Kies een uitgepakte map of een WhatsApp zip-export.",
                        ["label.trialStatus"] = "proeflicentie ({0} dagen)",

                        ["button.openFolder"] = "Map kiezen",
                        ["button.openZip"] = "ZIP kiezen",
                        ["button.reload"] = "Herladen",
                        ["button.go"] = "Ga",
                        ["button.searchPrev"] = "Vorige",
                        ["button.searchNext"] = "Volgende",
                        ["button.stopSearch"] = "Stop zoeken",
                        ["button.print"] = "Afdrukken",

                        ["filter.all"] = "Alles",
                        ["filter.photos"] = "Foto's",
                        ["filter.videos"] = "Video's",
                        ["filter.audio"] = "Spraakberichten",
                        ["filter.other"] = "Overig",

                        ["view.small"] = "Klein",
                        ["view.normal"] = "Normaal",
                        ["view.large"] = "Groot",

                        ["print.title"] = "Afdrukken naar PDF",
                        ["print.allMessages"] = "Alle berichten",
                        ["print.currentPage"] = "Huidige pagina",
                        ["print.pageRange"] = "Van pagina t/m pagina",
                        ["print.from"] = "Van",
                        ["print.to"] = "t/m",
                        ["print.ok"] = "OK",
                        ["print.cancel"] = "Annuleer",
                        ["print.currentPageLabel"] = "Huidige pagina:",
                        ["print.invalidPageNumbers"] = "Voer geldige paginanummers in.",
                        ["print.invalidPageRange"] = "Ongeldig paginabereik.",

                        ["status.folderLoaded"] = "Map geladen",
                        ["status.zipLoaded"] = "ZIP geladen",
                        ["status.messagesLoaded"] = "berichten geladen",
                        ["status.loadError"] = "Fout bij laden",

                        ["dialog.chooseFolderDescription"] = "Kies de map met de geëxporteerde WhatsApp-chat",
                        ["dialog.chooseZipTitle"] = "Kies het WhatsApp zip-bestand",
                        ["dialog.savePdfTitle"] = "PDF opslaan",

                        ["msg.fileNotFound"] = "Bestand niet gevonden.",
                        ["msg.copyFailed"] = "Kopiëren is mislukt.",
                        ["msg.saveAsFailed"] = "Opslaan als is mislukt.",
                        ["msg.chooseSourceFirst"] = "Kies eerst een map of zip-bestand.",
                        ["msg.sourceMissing"] = "De gekozen bron bestaat niet meer.",
                        ["msg.noMessagesToPrint"] = "Er zijn geen berichten om af te drukken.",
                        ["msg.pdfSaved"] = "PDF opgeslagen.",
                        ["msg.pdfFailed"] = "PDF genereren is mislukt.",
                        ["msg.printFailed"] = "Afdrukken mislukt.",

                        ["title.error"] = "Fout",

                        ["context.open"] = "Openen",
                        ["context.copy"] = "Kopiëren",
                        ["context.saveAs"] = "Opslaan als...",
                        ["context.goToChat"] = "Ga naar chatbericht",

                        ["msg.loading.checkFolder"] = "Map controleren...",
                        ["msg.loading.extractZip"] = "ZIP uitpakken...",
                        ["msg.loading.loadChat"] = "Chat laden...",
                        ["msg.loading.prepareMedia"] = "Media voorbereiden...",
                        ["msg.loading.buildLayout"] = "Layout berekenen...",
                        ["msg.loading.buildView"] = "Weergave opbouwen...",
                        ["msg.loading.preparePdf"] = "PDF voorbereiden...",
                        ["msg.loading.capturePage"] = "Pagina vastleggen...",
                        ["msg.loading.generatePdf"] = "PDF genereren...",
                        ["msg.loading.buildPrintDocument"] = "Printdocument samenstellen...",
                        ["msg.loading.buildMessageItems"] = "Berichten voorbereiden...",
                        ["msg.loading.buildPages"] = "Pagina's opbouwen...",
                        ["msg.loading.buildSearchResults"] = "Zoekresultaten opbouwen...",
                        ["msg.loading.renderView"] = "Weergave renderen...",
        ["msg.loading.rebuildAfterResize"] = "Venster aangepast, weergave opnieuw opbouwen...",
        ["msg.loading.measureMessagesShort"] = "Berichten opnieuw meten...",
        ["msg.resizeRebuildFailed"] = "Opnieuw opbouwen na aanpassen van het venster is mislukt.",
                        ["msg.loading.measureMessages"] = "Berichten meten... {0} / {1}",

                        ["blocking.trialExpired.windowTitle"] = "Proeflicentie verlopen",
                        ["blocking.trialExpired.title"] = "Proeflicentie verlopen",
                        ["blocking.trialExpired.line1"] = "Uw proeflicentie van 30 dagen is verlopen.",
                        ["blocking.trialExpired.line2"] = "Voor verder gebruik dient u een gebruikerslicentie aan te schaffen.",
                        ["blocking.trialExpired.button"] = "Koop licentie",

                        ["blocking.unsupported.windowTitle"] = "Programma niet meer ondersteund",
                        ["blocking.unsupported.title"] = "Programma niet meer ondersteund",
                        ["blocking.unsupported.line1"] = "Deze programmaversie wordt niet meer ondersteund.",
                        ["blocking.unsupported.line2"] = "Bezoek onze website en download de laatste versie.",
                        ["blocking.unsupported.button"] = "Ga naar website"
                    }
                },
                {
                    AppLanguage.Portuguese, new Dictionary<string, string>
                    {
                        ["language.english"] = "🇬🇧 English",
                        ["language.german"] = "🇩🇪 Deutsch",
                        ["language.french"] = "🇫🇷 Français",
                        ["language.italian"] = "🇮🇹 Italiano",
                        ["language.dutch"] = "🇳🇱 Nederlands",
                        ["language.portuguese"] = "🇵🇹 Português",
                        ["language.spanish"] = "🇪🇸 Español",

                        ["label.language"] = "Idioma:",
                        ["label.source"] = "Origem:",
                        ["label.myName"] = "Meu nome:",
                        ["label.search"] = "Pesquisar:",
                        ["label.viewMode"] = "Visualização:",
                        ["label.page"] = "Página",
                        ["label.pages"] = "Páginas",
                        ["label.items"] = "Itens",
                        ["label.noSearchText"] = "Nenhum texto de pesquisa",
                        ["label.searchOnlyInAll"] = "Pesquisar apenas em Tudo",
                        ["label.noResults"] = "Sem resultados",
                        ["label.noResultsForFilter"] = "Nenhum resultado encontrado para este filtro.",
                        ["label.welcomeTitle"] = "sytevik",
                        ["label.welcomeText"] = "Escolha uma pasta extraída ou uma exportação ZIP do WhatsApp.",
                        ["label.trialStatus"] = "licença de teste ({0} dias)",

                        ["button.openFolder"] = "Escolher pasta",
                        ["button.openZip"] = "Escolher ZIP",
                        ["button.reload"] = "Recarregar",
                        ["button.go"] = "Ir",
                        ["button.searchPrev"] = "Anterior",
                        ["button.searchNext"] = "Seguinte",
                        ["button.stopSearch"] = "Parar pesquisa",
                        ["button.print"] = "Imprimir",

                        ["filter.all"] = "Tudo",
                        ["filter.photos"] = "Fotos",
                        ["filter.videos"] = "Vídeos",
                        ["filter.audio"] = "Mensagens de voz",
                        ["filter.other"] = "Outros",

                        ["view.small"] = "Pequeno",
                        ["view.normal"] = "Normal",
                        ["view.large"] = "Grande",

                        ["print.title"] = "Imprimir para PDF",
                        ["print.allMessages"] = "Todas as mensagens",
                        ["print.currentPage"] = "Página atual",
                        ["print.pageRange"] = "Da página até à página",
                        ["print.from"] = "De",
                        ["print.to"] = "até",
                        ["print.ok"] = "OK",
                        ["print.cancel"] = "Cancelar",
                        ["print.currentPageLabel"] = "Página atual:",
                        ["print.invalidPageNumbers"] = "Introduza números de página válidos.",
                        ["print.invalidPageRange"] = "Intervalo de páginas inválido.",

                        ["status.folderLoaded"] = "Pasta carregada",
                        ["status.zipLoaded"] = "ZIP carregado",
                        ["status.messagesLoaded"] = "mensagens carregadas",
                        ["status.loadError"] = "Erro ao carregar",

                        ["dialog.chooseFolderDescription"] = "Escolha a pasta com a conversa WhatsApp exportada",
                        ["dialog.chooseZipTitle"] = "Escolha o ficheiro ZIP do WhatsApp",
                        ["dialog.savePdfTitle"] = "Guardar PDF",

                        ["msg.fileNotFound"] = "Ficheiro não encontrado.",
                        ["msg.copyFailed"] = "Falha ao copiar.",
                        ["msg.saveAsFailed"] = "Falha ao guardar como.",
                        ["msg.chooseSourceFirst"] = "Escolha primeiro uma pasta ou um ficheiro ZIP.",
                        ["msg.sourceMissing"] = "A origem selecionada já não existe.",
                        ["msg.noMessagesToPrint"] = "Não há mensagens para imprimir.",
                        ["msg.pdfSaved"] = "PDF guardado.",
                        ["msg.pdfFailed"] = "Falha ao gerar PDF.",
                        ["msg.printFailed"] = "Falha na impressão.",

                        ["title.error"] = "Erro",

                        ["context.open"] = "Abrir",
                        ["context.copy"] = "Copiar",
                        ["context.saveAs"] = "Guardar como...",
                        ["context.goToChat"] = "Ir para a mensagem",

                        ["msg.loading.checkFolder"] = "A verificar pasta...",
                        ["msg.loading.extractZip"] = "A extrair ZIP...",
                        ["msg.loading.loadChat"] = "A carregar chat...",
                        ["msg.loading.prepareMedia"] = "A preparar multimédia...",
                        ["msg.loading.buildLayout"] = "A calcular esquema...",
                        ["msg.loading.buildView"] = "A construir visualização...",
                        ["msg.loading.preparePdf"] = "A preparar PDF...",
                        ["msg.loading.capturePage"] = "A capturar página...",
                        ["msg.loading.generatePdf"] = "A gerar PDF...",
                        ["msg.loading.buildPrintDocument"] = "A criar documento de impressão...",
                        ["msg.loading.buildMessageItems"] = "A preparar mensagens...",
                        ["msg.loading.buildPages"] = "A criar páginas...",
                        ["msg.loading.buildSearchResults"] = "A criar resultados da pesquisa...",
                        ["msg.loading.renderView"] = "A renderizar visualização...",
                        ["msg.loading.measureMessages"] = "A medir mensagens... {0} / {1}",
                        ["msg.loading.rebuildAfterResize"] = "Janela redimensionada, a reconstruir a visualização...",
                        ["msg.loading.measureMessagesShort"] = "A medir mensagens novamente...",
                        ["msg.resizeRebuildFailed"] = "A reconstrução após redimensionar a janela falhou.",

                        ["blocking.trialExpired.windowTitle"] = "Licença de teste expirada",
                        ["blocking.trialExpired.title"] = "Licença de teste expirada",
                        ["blocking.trialExpired.line1"] = "A sua licença de teste de 30 dias expirou.",
                        ["blocking.trialExpired.line2"] = "Para continuar a utilizar a aplicação, é necessário adquirir uma licença de utilizador.",
                        ["blocking.trialExpired.button"] = "Comprar licença",

                        ["blocking.unsupported.windowTitle"] = "Programa já não suportado",
                        ["blocking.unsupported.title"] = "Programa já não suportado",
                        ["blocking.unsupported.line1"] = "Esta versão do programa já não é suportada.",
                        ["blocking.unsupported.line2"] = "Visite o nosso website e transfira a versão mais recente.",
                        ["blocking.unsupported.button"] = "Ir para o website"
                    }
                },
                {
                    AppLanguage.Spanish, new Dictionary<string, string>
                    {
                        ["language.english"] = "🇬🇧 English",
                        ["language.german"] = "🇩🇪 Deutsch",
                        ["language.french"] = "🇫🇷 Français",
                        ["language.italian"] = "🇮🇹 Italiano",
                        ["language.dutch"] = "🇳🇱 Nederlands",
                        ["language.portuguese"] = "🇵🇹 Português",
                        ["language.spanish"] = "🇪🇸 Español",

                        ["label.language"] = "Idioma:",
                        ["label.source"] = "Origen:",
                        ["label.myName"] = "Mi nombre:",
                        ["label.search"] = "Buscar:",
                        ["label.viewMode"] = "Vista:",
                        ["label.page"] = "Página",
                        ["label.pages"] = "Páginas",
                        ["label.items"] = "Elementos",
                        ["label.noSearchText"] = "Sin texto de búsqueda",
                        ["label.searchOnlyInAll"] = "Buscar solo en Todo",
                        ["label.noResults"] = "Sin resultados",
                        ["label.noResultsForFilter"] = "No se encontraron resultados para este filtro.",
                        ["label.welcomeTitle"] = "sytevik",
                        ["label.welcomeText"] = "Elija una carpeta extraída o una exportación ZIP de WhatsApp.",
                        ["label.trialStatus"] = "licencia de prueba ({0} días)",

                        ["button.openFolder"] = "Elegir carpeta",
                        ["button.openZip"] = "Elegir ZIP",
                        ["button.reload"] = "Recargar",
                        ["button.go"] = "Ir",
                        ["button.searchPrev"] = "Anterior",
                        ["button.searchNext"] = "Siguiente",
                        ["button.stopSearch"] = "Detener búsqueda",
                        ["button.print"] = "Imprimir",

                        ["filter.all"] = "Todo",
                        ["filter.photos"] = "Fotos",
                        ["filter.videos"] = "Vídeos",
                        ["filter.audio"] = "Mensajes de voz",
                        ["filter.other"] = "Otros",

                        ["view.small"] = "Pequeño",
                        ["view.normal"] = "Normal",
                        ["view.large"] = "Grande",

                        ["print.title"] = "Imprimir a PDF",
                        ["print.allMessages"] = "Todos los mensajes",
                        ["print.currentPage"] = "Página actual",
                        ["print.pageRange"] = "De la página a la página",
                        ["print.from"] = "De",
                        ["print.to"] = "a",
                        ["print.ok"] = "OK",
                        ["print.cancel"] = "Cancelar",
                        ["print.currentPageLabel"] = "Página actual:",
                        ["print.invalidPageNumbers"] = "Introduzca números de página válidos.",
                        ["print.invalidPageRange"] = "Rango de páginas no válido.",

                        ["status.folderLoaded"] = "Carpeta cargada",
                        ["status.zipLoaded"] = "ZIP cargado",
                        ["status.messagesLoaded"] = "mensajes cargados",
                        ["status.loadError"] = "Error al cargar",

                        ["dialog.chooseFolderDescription"] = "Elija la carpeta con el chat de WhatsApp exportado",
                        ["dialog.chooseZipTitle"] = "Elija el archivo ZIP de WhatsApp",
                        ["dialog.savePdfTitle"] = "Guardar PDF",

                        ["msg.fileNotFound"] = "Archivo no encontrado.",
                        ["msg.copyFailed"] = "Error al copiar.",
                        ["msg.saveAsFailed"] = "Error al guardar como.",
                        ["msg.chooseSourceFirst"] = "Primero elija una carpeta o un archivo ZIP.",
                        ["msg.sourceMissing"] = "La fuente seleccionada ya no existe.",
                        ["msg.noMessagesToPrint"] = "No hay mensajes para imprimir.",
                        ["msg.pdfSaved"] = "PDF guardado.",
                        ["msg.pdfFailed"] = "Error al generar PDF.",
                        ["msg.printFailed"] = "Error de impresión.",

                        ["title.error"] = "Error",

                        ["context.open"] = "Abrir",
                        ["context.copy"] = "Copiar",
                        ["context.saveAs"] = "Guardar como...",
                        ["context.goToChat"] = "Ir al mensaje del chat",

                        ["msg.loading.checkFolder"] = "Comprobando carpeta...",
                        ["msg.loading.extractZip"] = "Extrayendo ZIP...",
                        ["msg.loading.loadChat"] = "Cargando chat...",
                        ["msg.loading.prepareMedia"] = "Preparando medios...",
                        ["msg.loading.buildLayout"] = "Calculando diseño...",
                        ["msg.loading.buildView"] = "Construyendo vista...",
                        ["msg.loading.preparePdf"] = "Preparando PDF...",
                        ["msg.loading.capturePage"] = "Capturando página...",
                        ["msg.loading.generatePdf"] = "Generando PDF...",
                        ["msg.loading.buildPrintDocument"] = "Construyendo documento de impresión...",
                        ["msg.loading.buildMessageItems"] = "Preparando mensajes...",
                        ["msg.loading.buildPages"] = "Creando páginas...",
                        ["msg.loading.buildSearchResults"] = "Creando resultados de búsqueda...",
                        ["msg.loading.renderView"] = "Renderizando vista...",
                        ["msg.loading.measureMessages"] = "Midiendo mensajes... {0} / {1}",
                        ["msg.loading.rebuildAfterResize"] = "Ventana redimensionada, reconstruyendo la vista...",
                        ["msg.loading.measureMessagesShort"] = "Midiendo mensajes de nuevo...",
                        ["msg.resizeRebuildFailed"] = "La reconstrucción tras redimensionar la ventana ha fallado.",

                        ["blocking.trialExpired.windowTitle"] = "Licencia de prueba caducada",
                        ["blocking.trialExpired.title"] = "Licencia de prueba caducada",
                        ["blocking.trialExpired.line1"] = "Su licencia de prueba de 30 días ha caducado.",
                        ["blocking.trialExpired.line2"] = "Para seguir utilizando la aplicación, debe adquirir una licencia de usuario.",
                        ["blocking.trialExpired.button"] = "Comprar licencia",

                        ["blocking.unsupported.windowTitle"] = "Programa ya no compatible",
                        ["blocking.unsupported.title"] = "Programa ya no compatible",
                        ["blocking.unsupported.line1"] = "Esta versión del programa ya no es compatible.",
                        ["blocking.unsupported.line2"] = "Visite nuestro sitio web y descargue la versión más reciente.",
                        ["blocking.unsupported.button"] = "Ir al sitio web"
                    }
                }
            };
    }
}
