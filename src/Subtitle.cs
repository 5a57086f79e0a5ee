/*
 * Turns a localized string into timed on-screen subtitles and reports them through the OnShow,
 * OnHide and OnUpdateText callbacks. Show either reads inline timing tags and plays the segments
 * against the audio source's playback position, or splits plain text into one- or two-line entries
 * with SplitText and spreads them over the clip's length. Both paths run as a single coroutine
 * kept in m_processSubtitles, so Show and Hide stop any running one first. m_currentSubtitle holds
 * the text on screen and drives SubtitleInProgress. AddLine and Flush share SplitText's line
 * builder, its two-slot line buffer and the count of filled slots.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using SYLERA.Unity.Utils;

public class Subtitle : MonoBehaviour
{
    public delegate void Delegate();

    public delegate void StringDelegate(string a_string);

    public Delegate OnShow;
    public Delegate OnHide;
    public StringDelegate OnUpdateText;

    private Coroutine m_processSubtitles;

    /// <summary>
    /// Splits after a sentence-ending mark (ASCII or full-width) only when whitespace and then an
    /// uppercase letter follow; the whitespace is consumed, so "Hi. Go" gives "Hi." and "Go".
    /// </summary>
    private static readonly Regex s_defaultSentenceSplitter = new Regex(@"(?<=[.?!;。？！；])\s+(?=\p{Lu})");
    /// <summary>
    /// Zero-width split right after every ending mark, needing no following space or capital; the
    /// mark stays on the preceding sentence.
    /// </summary>
    private static readonly Regex s_chineseSentenceSplitter = new Regex(@"(?<=[.?!;。？！；])");
    /// <summary>
    /// Used only for a sentence too long to place whole; splits after hard-break marks, commas and
    /// semicolons, keeping each mark on the preceding part.
    /// </summary>
    private static readonly Regex s_sentencePartSplitter = new Regex(@"(?<=[¶,;，])");

    /// <summary>
    /// A line is extended only while it stays under this length and the two lines of one entry stay
    /// under the maximum; forced chunks can go past both.
    /// </summary>
    private const int c_targetLineCharacterLength = 45;
    private const int c_abolutMaximumCharacters = 68;

    public bool SubtitleInProgress
    {
        get
        {
            // Non-empty only while a segment is on screen; both coroutines clear it between
            // segments and Hide clears it.
            return !String.IsNullOrEmpty(this.m_currentSubtitle);
        }
    }

    private string m_currentSubtitle = String.Empty;

    public void Hide()
    {
        if (this.m_processSubtitles != null)
        {
            StopCoroutine(this.m_processSubtitles);
            this.m_processSubtitles = null;
        }

        this.m_currentSubtitle = String.Empty;

        if (this.OnHide != null) { this.OnHide(); }
    }

    public void Show(IStringLibraryReader a_reader, StringLibrary a_lib, AudioSource a_audioSource)
    {
        // Stops the earlier run so two coroutines never write m_currentSubtitle at the same time.
        if (this.m_processSubtitles != null)
        {
            StopCoroutine(this.m_processSubtitles);
            this.m_processSubtitles = null;
        }

        string str = a_reader.GetValue(a_lib);

        // Timed format is a series of "[s<start>e<end>]text" segments in seconds;
        // "[s0e2.5]Hello[s3e5]World" gives lines "Hello" and "World", starts 0 and 3, ends 2.5 and
        // 5.
        if (str.StartsWith("[s"))
        {
            // Each segment's text runs up to the next '['; a time that fails to parse, such as an
            // empty one, stays 0.
            var pattern = @"\[s(\d*\.?\d*)e(\d*\.?\d*)\]([^[]*)";

            Regex r = new Regex(pattern, RegexOptions.Singleline);
            MatchCollection matches = r.Matches(str);

            string[] lines = new string[matches.Count];
            float[] startTimes = new float[matches.Count];
            float[] endTimes = new float[matches.Count];

            for (int i = 0; i < matches.Count; i++)
            {
                var match = matches[i];

                if (match.Success)
                {
                    float.TryParse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out startTimes[i]);                    
                    lines[i] = match.Groups[3].Value;
                    float.TryParse(match.Groups[2].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out endTimes[i]);
                }
            }

            this.m_processSubtitles = StartCoroutine(this.ProcessSubtitlesPreSplit(lines, startTimes, endTimes, a_audioSource));
        }
        else
        {
            // Untagged text carries no times, so the entries are timed from estimated speaking
            // length scaled to the clip.
            List<string> lines = SplitText(str, LanguageManager.Instance.CurrentLanguage);

            this.m_processSubtitles = StartCoroutine(this.ProcessSubtitles(lines, a_audioSource.clip.length));
        }
    }

    public void UpdateText()
    {
        if (this.OnUpdateText != null) { this.OnUpdateText(this.m_currentSubtitle); }
    }

    /// <summary>
    /// Times are absolute positions in the clip, so each wait is measured from the audio source's
    /// current time and a segment whose start has passed shows at once; the loop ends early once
    /// the audio source is destroyed.
    /// </summary>
    private IEnumerator ProcessSubtitlesPreSplit(string[] a_lines, float[] a_startTimes, float[] a_endTimes, AudioSource a_audioSource)
    {
        for(int i = 0; i < a_lines.Length && a_audioSource != null; i++)
        {
            var startTimeOffset = a_startTimes[i] - a_audioSource.time;
            
            // A gap before the segment's start clears the screen for its length.
            if ( startTimeOffset > 0)
            {
                if (this.OnHide != null) { this.OnHide(); }

                this.m_currentSubtitle = string.Empty;
                yield return WaitForSecondsUtil.New(startTimeOffset, ignoreTimeScale: false);
            }

            this.m_currentSubtitle = a_lines[i];

            if (this.OnShow != null) { this.OnShow(); }

            this.UpdateText();

            if (a_audioSource != null)
            {
                var endTimeOffset = a_endTimes[i] - a_audioSource.time;

                if ( endTimeOffset > 0)
                {
                    // Clamped to the clip length so a large end time cannot hold a line longer
                    // than the clip itself.
                    yield return WaitForSecondsUtil.New(Mathf.Min(endTimeOffset, a_audioSource.clip.length), ignoreTimeScale: false);
                }
                
                if (this.OnHide != null) { this.OnHide(); }
                this.m_currentSubtitle = string.Empty;
            }
        }

        // Raised again after the last segment, and also when the loop ends because the source is
        // gone.
        if (this.OnHide != null) { this.OnHide(); }
    }

    /// <summary>
    /// OnShow is raised once up front; each entry then stays for its share of the clip.
    /// </summary>
    private IEnumerator ProcessSubtitles(List<string> a_subtitles, float a_clipLength)
    {
        if (this.OnShow != null) { this.OnShow(); }

        var subtitleLengths = new List<float>();
        var totalSubtitleLength = 0f;

        foreach (var subtitle in a_subtitles)
        {
            int characterLength = 0;
            float speakingSpeed;

            // Chinese and Japanese are weighed by characters, other languages by space-separated
            // words, each times a per-unit seconds value.
            switch(LanguageManager.Instance.CurrentLanguage)
            {
                case LanguageManager.c_chinese:
                    characterLength = subtitle.Length;
                    speakingSpeed = 0.3f;
                    break;
                case LanguageManager.c_japanese:
                    characterLength = subtitle.Length;
                    speakingSpeed = 0.32f;
                    break;
                default:
                    if (!string.IsNullOrEmpty(subtitle))
                    {
                        characterLength = subtitle.Split(' ').Length;
                    }
                    speakingSpeed = 0.43f;
                    break;
            }

            float time = characterLength * speakingSpeed;
            subtitleLengths.Add(time);
            totalSubtitleLength += time;
        }

        // English entries of 3 and 1 words weigh 1.29 and 0.43 (total 1.72); an 8 s clip gives a
        // scaling of about 4.65, so they show for 6 s and 2 s. If every weight is 0 the scaled
        // times are NaN, no wait happens and all entries pass in one frame.
        var scaling = a_clipLength / totalSubtitleLength;

        for (int i = 0; i < a_subtitles.Count; i++)
        {
            var subtitle = a_subtitles[i];
            var sayTime = subtitleLengths[i] * scaling;

            this.m_currentSubtitle = subtitle;
            this.UpdateText();

            // A zero-length entry is replaced by the next one in the same frame.
            if (sayTime > 0f)
            {
                yield return WaitForSecondsUtil.New(sayTime, ignoreTimeScale: false);
            }
        }

        // Clears the text and raises OnHide once all entries are done.
        this.Hide();
    }

    /// <summary>
    /// Returns entries of one line, or two lines joined by "\n". Each sentence is tried whole;
    /// failing that, the pending line is flushed and the sentence is tried part by part; a part
    /// still too long is cut into near-equal chunks at spaces or hard breaks and forced in.
    /// </summary>
    public static List<string> SplitText(string a_loc, string a_languageCode = "en")
    {
        List<string> r_lines = new List<string>();
        StringBuilder line = new StringBuilder();
        string[] lines = new string[2];
        int lineIndex = 0;

        Regex sentenceSplitter;
        bool sentencesNeedASpaceToConcatinate = true;
        // Only "zh" uses the zero-width splitter and joins sentences with no space; every other
        // code, "ja" included, uses the default splitter.
        switch(a_languageCode)
        {
            case "zh":
                sentenceSplitter = s_chineseSentenceSplitter;
                sentencesNeedASpaceToConcatinate = false;
                break;
            default:
                sentenceSplitter = s_defaultSentenceSplitter;
                break;
        }

        string[] sentences = sentenceSplitter.Split(a_loc);
        foreach (string sentence in sentences)
        {
            if (AddLine(sentence, c_targetLineCharacterLength, c_abolutMaximumCharacters, ref line, ref lineIndex, r_lines, ref lines, false, sentencesNeedASpaceToConcatinate))
                continue;

            // Puts the long sentence on a fresh entry so its parts are not paired with the
            // previous sentence.
            if (line.Length > 0)
                Flush(ref line, ref lineIndex, r_lines, ref lines);

            string[] sentenceParts = s_sentencePartSplitter.Split(sentence);
            foreach (string part in sentenceParts)
            {
                if (AddLine(part, c_targetLineCharacterLength, c_abolutMaximumCharacters, ref line, ref lineIndex, r_lines, ref lines, false, false))
                    continue;

                for (int i = 0; i < part.Length; )
                {
                    int remainingCharacters = part.Length - i;
                    // Counts chunks of at most 34 characters (half the pair maximum): 80 remaining
                    // characters need ceil(80/34) = 3, so each chunk aims at 80/3 = 26.
                    int remainingRequiredLines = Mathf.CeilToInt(remainingCharacters / (c_abolutMaximumCharacters / 2f));
                    string toAdd;
                    if (remainingRequiredLines > 1)
                    {
                        int maxAddIndex = remainingCharacters / remainingRequiredLines;
                        // Searches backward from i+maxAddIndex over maxAddIndex characters,
                        // indices i+1 to i+maxAddIndex; the break character found opens the next
                        // chunk.
                        int lastSpaceIndex = part.LastIndexOf(' ', i + maxAddIndex, maxAddIndex);
                        int lastHardBreakIndex = part.LastIndexOf('¶', i + maxAddIndex, maxAddIndex);
                        int endIndex = Mathf.Max(lastSpaceIndex, lastHardBreakIndex);
                        // No break found (-1) takes the whole remainder as one chunk.
                        toAdd = endIndex <= 0 ? part.Substring(i) : part.Substring(i, endIndex - i);
                        i = endIndex <= 0 ? part.Length : endIndex;
                    }
                    else
                    {
                        toAdd = part.Substring(i);
                        i = part.Length;
                    }
                    // Forced, so the chunk is always placed even past the limits.
                    AddLine(toAdd, c_targetLineCharacterLength, c_abolutMaximumCharacters, ref line, ref lineIndex, r_lines, ref lines, true, false);
                }

            }
        }

        // Emits whatever is still pending; empty input yields one empty entry.
        Flush(ref line, ref lineIndex, r_lines, ref lines);

        return r_lines;
    }

    /// <summary>
    /// Returns true once the sentence is placed, after removing hard-break marks. It appends to the
    /// current line when both limits hold; otherwise, if forced or the sentence fits alone, it
    /// moves the current line into lines, emitting a full pair first, and starts a new line with
    /// the sentence. False tells the caller to split finer.
    /// </summary>
    public static bool AddLine(string sentence, int lineCharacterLength, int maxPairCharacters, ref StringBuilder line, ref int lineIndex, List<string> splitText, ref string[] lines, bool forceAdd, bool addSpace)
    {
        sentence = sentence.Replace("¶", string.Empty);

        int lineLengthPair = line.Length;

        // With one finished line waiting, the pair total includes it; with two, the next placement
        // emits them, so they do not count.
        if (lineIndex == 1)
        {
            lineLengthPair += lines[0].Length;
        }

        // Line "Hello there." (12) plus a 40-character sentence makes 52, not under 45, so the
        // next branch stores "Hello there." and starts a new line with the sentence.
        if (line.Length + sentence.Length < lineCharacterLength && lineLengthPair + sentence.Length < maxPairCharacters)
        {
            if(addSpace && line.Length > 0)
            {
                line.Append(' ');
            }

            line.Append(sentence);
            return true;
        }
        else if (forceAdd || (sentence.Length < lineCharacterLength && lineLengthPair + sentence.Length < maxPairCharacters))
        {
            if (lineIndex == 2)
            {
                StringBuilder pair = new StringBuilder();
                pair.Append(lines[0] + "\n");
                pair.Append(lines[1]);
                splitText.Add(pair.ToString());
                lineIndex = 0;
            }

            string currentTextInBuilder = line.ToString().Trim();
            // An empty pending line is not stored, so the slot count does not advance.
            if (!string.IsNullOrEmpty(currentTextInBuilder))
            {
                lines[lineIndex++] = currentTextInBuilder;
            }

            line = new StringBuilder(sentence);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Emits everything pending and resets builder and count: two stored lines become one entry and
    /// the current line another; one stored line is joined with the current line; with none the
    /// current line stands alone, even when empty.
    /// </summary>
    public static void Flush(ref StringBuilder line, ref int lineIndex, List<string> splitText, ref string[] lines)
    {
        if (lineIndex == 2)
        {
            StringBuilder pair = new StringBuilder();
            pair.Append(lines[0] + "\n");
            pair.Append(lines[1]);
            splitText.Add(pair.ToString());
            splitText.Add(line.ToString().Trim());
        }
        else if (lineIndex == 1)
        {
            StringBuilder pair = new StringBuilder();
            pair.Append(lines[0] + "\n");
            pair.Append(line.ToString().Trim());
            splitText.Add(pair.ToString());
        }
        else
        {
            splitText.Add(line.ToString().Trim());
        }

        line = new StringBuilder();
        lineIndex = 0;
    }
}
