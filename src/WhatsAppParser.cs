/*
 * Reads a WhatsApp chat export folder and returns its messages as ChatMessage objects with
 * ChatMedia attached. Parse resets the per-run fields, derives a fallback year from media file
 * names, indexes the folder's files by name and picks the chat text file. Each line then opens a
 * user message, becomes a system message or extends the open message. ParseDateTime carries the
 * last parsed year forward to dates that omit one. Media are detected before text cleanup, and
 * runs of media-only messages from one sender in one minute are merged at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace sytevik
{
    public class WhatsAppParser
    {
        /// <summary>
        /// Year of the most recently parsed timestamp. ParseDateTime appends it to later dates that
        /// lack a year. Parse resets it to null before reading any line.
        /// </summary>
        private int? _lastKnownYear;
        /// <summary>
        /// Most frequent year found in media file names. It supplies yearless dates only until the
        /// first timestamp parses, and it is null when no file name yields a year.
        /// </summary>
        private int? _defaultChatYearFromMedia;
        /// <summary>
        /// Maps each top-level file name in the chosen folder to its full path, with names compared
        /// case-insensitively. AddMediaIfExists only attaches names found here. Parse replaces the
        /// whole dictionary on each run.
        /// </summary>
        private Dictionary<string, string> _mediaFileLookup =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Feeds CreateMessageId. Parse resets it, so ids restart at msg-1 for every folder.
        /// </summary>
        private int _messageCounter = 0;

        /// <summary>
        /// Header formats for user messages, tried in order, and the first match wins. They cover
        /// d-M-yy(yy) H:mm - sender: text, then d/M/yy(yy), H:mm - with a comma, then two bracketed
        /// forms with optional seconds and no dash, then time-first forms with a month name, with
        /// and without a year. The sender group stops at the first colon, so a parsed sender never
        /// contains one.
        /// </summary>
        private static readonly Regex[] MessagePatterns = new Regex[]
        {
        new Regex(@"^(?<date>\d{1,2}-\d{1,2}-\d{2,4})\s+(?<time>\d{1,2}:\d{2})(?:\s*-\s*)(?<sender>[^:]+):\s(?<text>.*)$", RegexOptions.Compiled),
        new Regex(@"^(?<date>\d{1,2}/\d{1,2}/\d{2,4}),\s+(?<time>\d{1,2}:\d{2})(?:\s*-\s*)(?<sender>[^:]+):\s(?<text>.*)$", RegexOptions.Compiled),
        new Regex(@"^\[(?<date>\d{1,2}-\d{1,2}-\d{2,4}),\s*(?<time>\d{1,2}:\d{2}(?::\d{2})?)\]\s(?<sender>[^:]+):\s(?<text>.*)$", RegexOptions.Compiled),
        new Regex(@"^\[(?<date>\d{1,2}/\d{1,2}/\d{2,4}),\s*(?<time>\d{1,2}:\d{2}(?::\d{2})?)\]\s(?<sender>[^:]+):\s(?<text>.*)$", RegexOptions.Compiled),
        new Regex(@"^(?<time>\d{1,2}:\d{2})\s+(?<date>\d{1,2}\s+[A-Za-zÀ-ÿ\.]+\s+\d{4})\s*-\s*(?<sender>[^:]+):\s(?<text>.*)$", RegexOptions.Compiled),
        new Regex(@"^(?<time>\d{1,2}:\d{2})\s+(?<date>\d{1,2}\s+[A-Za-zÀ-ÿ\.]+)\s*-\s*(?<sender>[^:]+):\s(?<text>.*)$", RegexOptions.Compiled)
        };

        /// <summary>
        /// The same six shapes as MessagePatterns but without a sender, so every user-message
        /// header also matches here. That is why Parse must try MessagePatterns first.
        /// </summary>
        private static readonly Regex[] SystemPatterns = new Regex[]
        {
        new Regex(@"^(?<date>\d{1,2}-\d{1,2}-\d{2,4})\s+(?<time>\d{1,2}:\d{2})(?:\s*-\s*)(?<text>.*)$", RegexOptions.Compiled),
        new Regex(@"^(?<date>\d{1,2}/\d{1,2}/\d{2,4}),\s+(?<time>\d{1,2}:\d{2})(?:\s*-\s*)(?<text>.*)$", RegexOptions.Compiled),
        new Regex(@"^\[(?<date>\d{1,2}-\d{1,2}-\d{2,4}),\s*(?<time>\d{1,2}:\d{2}(?::\d{2})?)\]\s(?<text>.*)$", RegexOptions.Compiled),
        new Regex(@"^\[(?<date>\d{1,2}/\d{1,2}/\d{2,4}),\s*(?<time>\d{1,2}:\d{2}(?::\d{2})?)\]\s(?<text>.*)$", RegexOptions.Compiled),
        new Regex(@"^(?<time>\d{1,2}:\d{2})\s+(?<date>\d{1,2}\s+[A-Za-zÀ-ÿ\.]+\s+\d{4})\s*-\s*(?<text>.*)$", RegexOptions.Compiled),
        new Regex(@"^(?<time>\d{1,2}:\d{2})\s+(?<date>\d{1,2}\s+[A-Za-zÀ-ÿ\.]+)\s*-\s*(?<text>.*)$", RegexOptions.Compiled)
        };

        /// <summary>
        /// Finds names with a known media or document extension anywhere in text. The character
        /// class allows spaces, so a match may take in earlier words. AddMediaIfExists keeps a
        /// candidate only if it is exactly a file name in the folder.
        /// </summary>
        private static readonly Regex MediaRegex = new Regex(
        @"(?<file>[A-Za-z0-9_\-\.\(\)\[\] ]+\.(jpg|jpeg|png|gif|bmp|webp|mp4|mov|avi|mkv|3gp|mp3|wav|opus|m4a|aac|amr|pdf|doc|docx|xls|xlsx|ppt|pptx|txt|vcf))",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Matches a whole line made of name.ext followed by a Dutch or English file-attached
        /// marker in parentheses. It is anchored at both ends, so it only hits when the line holds
        /// nothing else.
        /// </summary>
        private static readonly Regex OldExportAttachmentRegex = new Regex(
        @"^(?<file>[A-Za-z0-9_\-\. ]+\.(jpg|jpeg|png|gif|bmp|webp|mp4|mov|avi|mkv|3gp|mp3|wav|opus|m4a|aac|amr|pdf|doc|docx|xls|xlsx|ppt|pptx|txt|vcf))\s+\((bestand bijgevoegd|file attached)\)\s*$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Throws DirectoryNotFoundException when the folder is missing and FileNotFoundException
        /// when it has no top-level .txt file. Messages come back in file order. Lines before the
        /// first header are discarded, and so are lines after a system message until the next user
        /// message.
        /// </summary>
        public List<ChatMessage> Parse(string folderPath)
        {
            if (!Directory.Exists(folderPath))
                throw new DirectoryNotFoundException("De gekozen map bestaat niet.");

            string[] txtFiles = Directory.GetFiles(folderPath, "*.txt", SearchOption.TopDirectoryOnly);
            if (txtFiles.Length == 0)
                throw new FileNotFoundException("Geen txt-bestand gevonden in de gekozen map.");

            // Per-run state is reset here. The year and the media lookup must be ready before the
            // first line, because ParseDateTime and AddMediaIfExists read them.
            _lastKnownYear = null;
            _defaultChatYearFromMedia = DetectDefaultYearFromMediaFiles(folderPath);
            _messageCounter = 0;
            _mediaFileLookup = BuildMediaFileLookup(folderPath);

            string chatFile = ChooseBestChatFile(txtFiles);
            var messages = new List<ChatMessage>();
            ChatMessage current = null;

            using (var reader = OpenReaderSmart(chatFile))
            {
                string rawLine;
                while ((rawLine = reader.ReadLine()) != null)
                {
                    // Each raw line loses its directional marks and legacy emoji before matching,
                    // so a mark at the line start cannot defeat the ^ anchors.
                    string line = NormalizeInvisibleChars(rawLine ?? "");
                    line = NormalizeLegacyEmoji(line);

                    // A new header closes the open message. Its text is cleaned only now, after
                    // all its continuation lines have been appended.
                    if (TryParseMessageLine(line, out ChatMessage parsed))
                    {
                        if (current != null)
                        {
                            CleanupMessageText(current);
                            messages.Add(current);
                        }
                        current = parsed;
                    }
                    else if (TryParseSystemLine(line, out ChatMessage systemMessage))
                    {
                        // A system line also closes the open message and clears it, leaving
                        // following unmatched lines nothing to attach to.
                        if (current != null)
                        {
                            CleanupMessageText(current);
                            messages.Add(current);
                            current = null;
                        }
                        messages.Add(systemMessage);
                    }
                    else if (current != null)
                    {
                        // Continuation lines are joined with a newline, except onto blank text, so
                        // no leading blank line appears. Media detection reruns on the grown text,
                        // and AddMediaIfExists skips names already attached.
                        if (!string.IsNullOrWhiteSpace(current.Text))
                            current.Text += Environment.NewLine;

                        current.Text += line;
                        DetectMedia(current);
                    }
                }
            }

            // Flushes the last open message, since no later header will close it.
            if (current != null)
            {
                CleanupMessageText(current);
                messages.Add(current);
            }

            // Merging runs after cleanup, when attachment-only messages have empty text.
            // CanMergeMediaMessages depends on that empty text.
            return MergeAdjacentMediaMessages(messages);
        }

        private string ChooseBestChatFile(string[] txtFiles)
        {
            // Prefers a file named _chat.txt in any letter case. Otherwise it takes the largest
            // .txt file, and ties keep Directory.GetFiles order because OrderByDescending is
            // stable.
            string exported = txtFiles.FirstOrDefault(f =>
                string.Equals(Path.GetFileName(f), "_chat.txt", StringComparison.OrdinalIgnoreCase));

            if (!string.IsNullOrWhiteSpace(exported))
                return exported;

            return txtFiles.OrderByDescending(f => new FileInfo(f).Length).First();
        }

        private Dictionary<string, string> BuildMediaFileLookup(string folderPath)
        {
            var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Every file is indexed, the chat .txt included, so a .txt name mentioned in a message
            // can attach as a document.
            foreach (var file in Directory.GetFiles(folderPath, "*", SearchOption.TopDirectoryOnly))
            {
                string name = Path.GetFileName(file);
                // Keys ignore case, so on a case-sensitive file system names that differ only in
                // case share one entry, and the first listed file keeps it.
                if (!dict.ContainsKey(name))
                    dict[name] = file;
            }
            return dict;
        }

        private StreamReader OpenReaderSmart(string filePath)
        {
            Encoding detected = DetectEncoding(filePath);
            // Falls back to UTF-8 when no mark is recognised. The true flag also lets StreamReader
            // switch encoding itself when it sees a byte-order mark.
            if (detected != null)
                return new StreamReader(filePath, detected, true);

            return new StreamReader(filePath, Encoding.UTF8, true);
        }

        private string CreateMessageId()
        {
            // Ids run msg-1, msg-2 and so on in parse order, shared by user and system messages.
            // Messages absorbed by merging leave gaps in the sequence.
            _messageCounter++;
            return "msg-" + _messageCounter.ToString();
        }

        private int? DetectDefaultYearFromMediaFiles(string folderPath)
        {
            try
            {
                // Counts years found in top-level file names and returns the most frequent one,
                // with ties going to the earlier year. For example, counts 2018:3, 2019:3 and
                // 2020:1 give 2018. Returns null when no name qualifies or directory access
                // throws.
                var yearCounts = new Dictionary<int, int>();

                foreach (var file in Directory.GetFiles(folderPath, "*", SearchOption.TopDirectoryOnly))
                {
                    string name = Path.GetFileName(file);

                    // Looks for 20xx after a word boundary, followed by at least four more digits.
                    // IMG-20190412-WA0001.jpg gives 2019. An underscore is a word character, so
                    // IMG_20190412 matches neither this pattern nor the fallback.
                    Match match = Regex.Match(
                        name,
                        @"\b(20\d{2})\d{4,}",
                        RegexOptions.IgnoreCase);

                    if (!match.Success)
                    {
                        // Fallback: a 20xx year with a hyphen or underscore on both sides, as in
                        // photo-2021-05.jpg.
                        match = Regex.Match(
                            name,
                            @"[-_](20\d{2})[-_]",
                            RegexOptions.IgnoreCase);
                    }

                    if (match.Success)
                    {
                        int year;
                        if (int.TryParse(match.Groups[1].Value, out year))
                        {
                            // Years outside 2009 to 2035 inclusive are not counted.
                            if (year >= 2009 && year <= 2035)
                            {
                                if (!yearCounts.ContainsKey(year))
                                    yearCounts[year] = 0;

                                yearCounts[year]++;
                            }
                        }
                    }
                }

                if (yearCounts.Count == 0)
                    return null;

                return yearCounts
                    .OrderByDescending(kvp => kvp.Value)
                    .ThenBy(kvp => kvp.Key)
                    .First()
                    .Key;
            }
            catch
            {
                return null;
            }
        }

        private bool TryParseMessageLine(string line, out ChatMessage message)
        {
            // Builds a user message from the first pattern that matches, and an id is used only on
            // success. Timestamp is null when no date format fits. Media detection runs here on
            // the first line's text and again as continuation lines arrive.
            foreach (Regex regex in MessagePatterns)
            {
                Match match = regex.Match(line);
                if (match.Success)
                {
                    string datePart = NormalizeLegacyEmoji(NormalizeInvisibleChars(match.Groups["date"].Value).Trim());
                    string timePart = NormalizeLegacyEmoji(NormalizeInvisibleChars(match.Groups["time"].Value).Trim());
                    string sender = NormalizeLegacyEmoji(NormalizeInvisibleChars(match.Groups["sender"].Value).Trim());
                    string text = NormalizeLegacyEmoji(NormalizeInvisibleChars(match.Groups["text"].Value));

                    message = new ChatMessage
                    {
                        MessageId = CreateMessageId(),
                        Timestamp = ParseDateTime(datePart, timePart),
                        Sender = sender,
                        Text = text,
                        IsSystemMessage = false,
                        IsMine = false
                    };

                    DetectMedia(message);
                    return true;
                }
            }

            message = null;
            return false;
        }

        private bool TryParseSystemLine(string line, out ChatMessage message)
        {
            foreach (Regex regex in SystemPatterns)
            {
                Match match = regex.Match(line);

                if (match.Success)
                {
                    string system = NormalizeLegacyEmoji(NormalizeInvisibleChars(match.Groups["text"].Value));

                    // A match with no sender whose text still contains ': ' is rejected, and the
                    // loop tries the remaining patterns. If none accepts the line, Parse treats it
                    // as a continuation line.
                    if (system.Contains(": "))
                        continue;

                    string datePart = NormalizeLegacyEmoji(NormalizeInvisibleChars(match.Groups["date"].Value).Trim());
                    string timePart = NormalizeLegacyEmoji(NormalizeInvisibleChars(match.Groups["time"].Value).Trim());

                    // System messages get an empty sender. Their text is never run through
                    // CleanupMessageText, because Parse adds them directly.
                    message = new ChatMessage
                    {
                        MessageId = CreateMessageId(),
                        Timestamp = ParseDateTime(datePart, timePart),
                        Sender = "",
                        Text = system,
                        IsSystemMessage = true,
                        IsMine = false
                    };

                    return true;
                }
            }

            message = null;
            return false;
        }

        private void DetectMedia(ChatMessage message)
        {
            // Attaches to MediaItems every folder file the text names. The list is created on the
            // first call with non-blank text, even when nothing is found.
            if (message == null || string.IsNullOrWhiteSpace(message.Text))
                return;

            if (message.MediaItems == null)
                message.MediaItems = new List<ChatMedia>();

            string singleLine = NormalizeLegacyEmoji(NormalizeInvisibleChars(message.Text).Trim());
            Match oldAttachment = OldExportAttachmentRegex.Match(singleLine);

            // When the whole trimmed text is one attachment line, only that file is considered and
            // the general scan is skipped.
            if (oldAttachment.Success)
            {
                string fileName = NormalizeInvisibleChars(oldAttachment.Groups["file"].Value).Trim();
                AddMediaIfExists(message, fileName);
                return;
            }

            MatchCollection matches = MediaRegex.Matches(singleLine);
            if (matches.Count == 0)
                return;

            foreach (Match match in matches)
            {
                string fileName = NormalizeInvisibleChars(match.Groups["file"].Value).Trim();

                if (fileName.StartsWith("<bijgevoegd:", StringComparison.OrdinalIgnoreCase))
                    fileName = fileName.Substring(12).Trim();

                fileName = fileName.Trim('<', '>', '"');
                AddMediaIfExists(message, fileName);
            }
        }

        /// <summary>
        /// Adds a ChatMedia only for names that are in the folder lookup and not already on the
        /// message, ignoring case. The media copies the message's timestamp, sender and id at the
        /// moment it is added.
        /// </summary>
        private void AddMediaIfExists(ChatMessage message, string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return;

            // The lookup is exact apart from case, so a name with a path or extra words does not
            // match.
            if (!_mediaFileLookup.TryGetValue(fileName, out string fullPath))
                return;

            bool alreadyExists = false;
            foreach (var existing in message.MediaItems)
            {
                if (existing.FileName.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                {
                    alreadyExists = true;
                    break;
                }
            }

            if (!alreadyExists)
            {
                message.MediaItems.Add(new ChatMedia
                {
                    FileName = fileName,
                    FullPath = fullPath,
                    MediaType = GetMediaType(fileName),
                    Timestamp = message.Timestamp,
                    Sender = message.Sender,
                    MessageId = message.MessageId
                });
            }
        }

        private void CleanupMessageText(ChatMessage message)
        {
            // Rebuilds the text from trimmed, non-blank lines, dropping attachment-marker lines
            // and Dutch placeholder lines. DetectMedia has already read those lines, so removing
            // them leaves the media entries in place. A message made only of one attachment line
            // ends with empty text.
            if (message == null || string.IsNullOrWhiteSpace(message.Text))
                return;

            var lines = NormalizeLegacyEmoji(NormalizeInvisibleChars(message.Text))
                .Replace("\r\n", "\n")
                .Split('\n');

            var cleaned = new List<string>();

            foreach (string rawLine in lines)
            {
                string line = NormalizeLegacyEmoji(NormalizeInvisibleChars(rawLine).Trim());

                if (string.IsNullOrWhiteSpace(line))
                    continue;

                if (OldExportAttachmentRegex.IsMatch(line))
                    continue;

                // These placeholders must make up the whole line, compared case-insensitively. A
                // line with anything else on it is kept.
                if (string.Equals(line, "<Media weggelaten>", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(line, "afbeelding weggelaten", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(line, "video weggelaten", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(line, "audio weggelaten", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(line, "document weggelaten", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(line, "sticker weggelaten", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(line, "GIF weggelaten", StringComparison.OrdinalIgnoreCase))
                    continue;

                cleaned.Add(line);
            }

            message.Text = string.Join(Environment.NewLine, cleaned).Trim();
        }

        private List<ChatMessage> MergeAdjacentMediaMessages(List<ChatMessage> messages)
        {
            // Compares each message with the last kept one, not its original neighbour, so a whole
            // run collapses into its first message. For example, three attachment-only messages
            // from one sender at 14:05 become one message with three media.
            var result = new List<ChatMessage>();

            foreach (var msg in messages)
            {
                if (result.Count == 0)
                {
                    result.Add(msg);
                    continue;
                }

                var last = result[result.Count - 1];

                if (CanMergeMediaMessages(last, msg))
                {
                    foreach (var media in msg.MediaItems)
                    {
                        bool exists = false;
                        foreach (var existing in last.MediaItems)
                        {
                            if (string.Equals(existing.FileName, media.FileName, StringComparison.OrdinalIgnoreCase))
                            {
                                exists = true;
                                break;
                            }
                        }

                        // Moved media take the surviving message's id. A media item whose name is
                        // already present is dropped along with the absorbed message.
                        if (!exists)
                        {
                            media.MessageId = last.MessageId;
                            last.MediaItems.Add(media);
                        }
                    }

                    if (string.IsNullOrWhiteSpace(last.Text) && !string.IsNullOrWhiteSpace(msg.Text))
                        last.Text = msg.Text;
                }
                else
                {
                    result.Add(msg);
                }
            }

            return result;
        }

        private bool CanMergeMediaMessages(ChatMessage a, ChatMessage b)
        {
            // Merges only two user messages that share a non-null timestamp and a sender (ignoring
            // case and invisible marks), where both have media and both have blank text.
            // Timestamps carry only minutes unless a bracketed header gave seconds, so messages in
            // the same minute qualify.
            if (a == null || b == null)
                return false;

            if (a.IsSystemMessage || b.IsSystemMessage)
                return false;

            if (!a.Timestamp.HasValue || !b.Timestamp.HasValue)
                return false;

            if (a.Timestamp.Value != b.Timestamp.Value)
                return false;

            if (!string.Equals(
                NormalizeInvisibleChars(a.Sender),
                NormalizeInvisibleChars(b.Sender),
                StringComparison.OrdinalIgnoreCase))
                return false;

            if (a.MediaItems == null || a.MediaItems.Count == 0)
                return false;

            if (b.MediaItems == null || b.MediaItems.Count == 0)
                return false;

            if (!string.IsNullOrWhiteSpace(a.Text))
                return false;

            if (!string.IsNullOrWhiteSpace(b.Text))
                return false;

            return true;
        }

        private string GetMediaType(string fileName)
        {
            // The prefixes img-, vid-, aud- and ptt- decide the type before the extension, so
            // IMG-1.pdf counts as an image. Other extensions, including pdf, txt and vcf, fall
            // through to document.
            string n = (fileName ?? "").ToLowerInvariant();
            string ext = Path.GetExtension(n);

            if (n.StartsWith("img-"))
                return "image";

            if (n.StartsWith("vid-"))
                return "video";

            if (n.StartsWith("aud-") || n.StartsWith("ptt-"))
                return "audio";

            switch (ext)
            {
                case ".jpg":
                case ".png":
                case ".gif":
                case ".bmp":
                case ".jpeg":
                case ".webp":
                    return "image";

                case ".mp4":
                case ".mov":
                case ".avi":
                case ".mkv":
                case ".3gp":
                    return "video";

                case ".mp3":
                case ".amr":
                case ".wav":
                case ".aac":
                case ".m4a":
                case ".opus":
                    return "audio";

                default:
                    return "document";
            }
        }

        private DateTime? ParseDateTime(string datePart, string timePart)
        {
            // Tries four parsers in turn: exact formats under nl-NL, exact formats under the
            // invariant culture, then lenient parsing under nl-NL and under the current culture.
            // Any success records its year in _lastKnownYear. If all fail, it returns null and
            // leaves that year unchanged.
            string normalizedDate = NormalizeOldDutchDate(datePart);

            // A date with no four-digit year borrows one: the last parsed year, else the
            // media-name year, else the current year. For example, 12 mrt after a 2020 line
            // becomes 12 mrt 2020 and, with 14:05, fits d MMM yyyy H:mm. Years carry forward in
            // file order, so a yearless date keeps the previous year.
            if (!DateContainsYear(normalizedDate))
            {
                if (_lastKnownYear != null)
                {
                    normalizedDate = normalizedDate + " " + _lastKnownYear.Value.ToString();
                }
                else if (_defaultChatYearFromMedia != null)
                {
                    normalizedDate = normalizedDate + " " + _defaultChatYearFromMedia.Value.ToString();
                }
                else
                {
                    normalizedDate = normalizedDate + " " + DateTime.Now.Year.ToString();
                }
            }

            string combined = normalizedDate + " " + timePart;

            // The seconds formats serve the bracketed headers, and the month-name formats serve
            // the time-first headers.
            string[] formats = new string[]
            {
        "d-M-yyyy H:mm",
        "dd-MM-yyyy HH:mm",
        "d-M-yy H:mm",
        "dd-MM-yy HH:mm",
        "d/M/yyyy H:mm",
        "dd/MM/yyyy HH:mm",
        "d/M/yy H:mm",
        "dd/MM/yy HH:mm",
        "d-M-yyyy H:mm:ss",
        "dd-MM-yyyy HH:mm:ss",
        "d/M/yyyy H:mm:ss",
        "dd/MM/yyyy HH:mm:ss",
        "d MMM yyyy H:mm",
        "dd MMM yyyy HH:mm",
        "d MMMM yyyy H:mm",
        "dd MMMM yyyy HH:mm"
            };

            DateTime result;

            CultureInfo nlCulture = new CultureInfo("nl-NL");
            // Some runtimes (Mono) keep the dot in nl-NL abbreviations ("mrt."), which
            // NormalizeOldDutchDate has dropped, so the culture gets the dotless names.
            nlCulture.DateTimeFormat.AbbreviatedMonthNames =
                nlCulture.DateTimeFormat.AbbreviatedMonthNames.Select(m => m.TrimEnd('.')).ToArray();

            if (DateTime.TryParseExact(combined, formats, nlCulture, DateTimeStyles.None, out result))
            {
                _lastKnownYear = result.Year;
                return result;
            }

            if (DateTime.TryParseExact(combined, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                _lastKnownYear = result.Year;
                return result;
            }

            if (DateTime.TryParse(combined, nlCulture, DateTimeStyles.None, out result))
            {
                _lastKnownYear = result.Year;
                return result;
            }

            if (DateTime.TryParse(combined, out result))
            {
                _lastKnownYear = result.Year;
                return result;
            }

            return null;
        }

        private bool DateContainsYear(string datePart)
        {
            // Any standalone run of exactly four digits counts as a year, as in 12-3-2019 or 5 jan
            // 2021.
            if (string.IsNullOrWhiteSpace(datePart))
                return false;

            return Regex.IsMatch(datePart, @"\b\d{4}\b");
        }

        private string NormalizeOldDutchDate(string datePart)
        {
            // Lower-cases the date, drops the trailing dot of Dutch month abbreviations and
            // collapses repeated spaces, so " 3  Sept. " becomes "3 sep". Blank input yields an
            // empty string, which then gets only a year appended.
            if (string.IsNullOrWhiteSpace(datePart))
                return "";

            string normalized = datePart.Trim().ToLowerInvariant();

            normalized = normalized.Replace("jan.", "jan");
            normalized = normalized.Replace("feb.", "feb");
            normalized = normalized.Replace("mrt.", "mrt");
            normalized = normalized.Replace("apr.", "apr");
            normalized = normalized.Replace("mei.", "mei");
            normalized = normalized.Replace("jun.", "jun");
            normalized = normalized.Replace("jul.", "jul");
            normalized = normalized.Replace("aug.", "aug");
            normalized = normalized.Replace("sep.", "sep");
            normalized = normalized.Replace("sept.", "sep");
            normalized = normalized.Replace("okt.", "okt");
            normalized = normalized.Replace("nov.", "nov");
            normalized = normalized.Replace("dec.", "dec");

            while (normalized.Contains("  "))
                normalized = normalized.Replace("  ", " ");

            return normalized.Trim();
        }

        private string NormalizeLegacyEmoji(string value)
        {
            // Maps private-use code points to standard emoji and deletes the replacement
            // character. Throughout this class it is applied after NormalizeInvisibleChars. Null
            // or empty input gives an empty string.
            if (string.IsNullOrEmpty(value))
                return "";

            return value
                .Replace("\uE418", "😘")
                .Replace("\uE417", "😗")
                .Replace("\uE415", "😊")
                .Replace("\uE057", "😄")
                .Replace("\uE056", "😃")
                .Replace("\uE405", "😄")
                .Replace("\uE105", "😄")
                .Replace("\uE404", "😄")
                .Replace("\uE409", "😉")
                .Replace("\uE40D", "😳")
                .Replace("\uE402", "😂")
                .Replace("\uE412", "😂")
                .Replace("\uE410", "😜")
                .Replace("\uE106", "👍")
                .Replace("\uE111", "🙏")
                .Replace("\uE312", "🎉")
                .Replace("\uE112", "💖")
                .Replace("\uE310", "🎊")
                .Replace("\uE30C", "🌟")
                .Replace("\uE32E", "✨")
                .Replace("\uE335", "🎆")
                .Replace("\uE303", "🎄")
                .Replace("\uE110", "🎈")
                .Replace("\uE32D", "🎇")
                .Replace("\uE326", "🎶")
                .Replace("\uE328", "🎵")
                .Replace("\uE032", "🎂")
                .Replace("\uE04A", "☀️")
                .Replace("\uE414", "🎓")
                .Replace("\uE429", "🍸")
                .Replace("\uE10B", "🐷")
                .Replace("\uE51A", "🐦")
                .Replace("\uE519", "🚙")
                .Replace("\uE51C", "👑")
                .Replace("\uE431", "💊")
                .Replace("\uE11A", "💔")
                .Replace("\uE022", "❤️")
                .Replace("\uE030", "💗")
                .Replace("\uE428", "💑")
                .Replace("\uE11B", "😈")
                .Replace("\uE107", "😱")
                .Replace("\uE401", "😞")
                .Replace("\uE42E", "😌")
                .Replace("\uE40E", "😋")
                .Replace("\uE403", "😢")
                .Replace("\uE411", "😭")
                .Replace("\uE448", "🍷")
                .Replace("\uE01D", "✈️")
                .Replace("\uE044", "😄")
                .Replace("🙋", "🙋")
                .Replace("😎", "😎")
                .Replace("🐣", "🐣")
                .Replace("\U00100103", "💖")
                .Replace("\U00100302", "😘")
                .Replace("\U00100304", "🎉")
                .Replace("�", "");
        }

        private string NormalizeInvisibleChars(string value)
        {
            // Removes directional marks, embeddings and overrides plus the zero-width no-break
            // space, then trims. Null or empty input gives an empty string.
            if (string.IsNullOrEmpty(value))
                return "";

            return value
                .Replace("\u200E", "")
                .Replace("\u200F", "")
                .Replace("\u202A", "")
                .Replace("\u202B", "")
                .Replace("\u202C", "")
                .Replace("\u202D", "")
                .Replace("\u202E", "")
                .Replace("\uFEFF", "")
                .Trim();
        }

        private Encoding DetectEncoding(string filePath)
        {
            // Reads up to four leading bytes and compares them with the byte-order marks of the
            // encodings returned. Positions a short file does not fill stay zero. Returns null
            // when no mark matches, and OpenReaderSmart then uses UTF-8.
            byte[] bom = new byte[4];
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                fs.Read(bom, 0, 4);
            }

            if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76)
                return Encoding.UTF7;

            if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf)
                return Encoding.UTF8;

            if (bom[0] == 0xff && bom[1] == 0xfe)
                return Encoding.Unicode;

            if (bom[0] == 0xfe && bom[1] == 0xff)
                return Encoding.BigEndianUnicode;

            if (bom[0] == 0x00 && bom[1] == 0x00 && bom[2] == 0xfe && bom[3] == 0xff)
                return Encoding.UTF32;

            return null;
        }
    }
}
