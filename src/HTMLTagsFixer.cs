/*
 * Repairs unbalanced markup in multi-line text. FixTags splits each line into text and tag pieces
 * and walks each line backwards to add missing tags. It then renumbers every occurrence of a tag
 * so that odd ones open and even ones close, counting across lines. FixParenthesis does a similar
 * per-line pass for bracket characters. SplitIntoLines carries each tag's running count and
 * search-mode flag from one TaggedSentence to the next, so lines must be processed in order.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

[Serializable]
public class HTMLTagsFixer : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Inputs and output for the editor toggles in OnValidate: text is read, and converted receives
    /// the TextToRTL result.
    /// </summary>
    public string text = "";
    public string converted = "";

    //For testing only
    public string[] tagtemplates = new string[5] { "<strong>", "<p>", "<sup>", "<b>", "<i>" };
    /// <summary>
    /// Filled by FixTags with the last processed lines when an instance exists in the scene, so the
    /// per-line pieces can be inspected.
    /// </summary>
    public List<TaggedSentence> sentences;

    /// <summary>
    /// ToArabic and PAR act as one-shot buttons: OnValidate resets each to false before running its
    /// action.
    /// </summary>
    public bool ToArabic = false;
    public bool PAR = false;
    /// <summary>
    /// Characters taken as opening/closing pairs, e.g. "()[]" gives two kinds. An even index opens
    /// and the next index closes.
    /// </summary>
    public string PAR_types = "";

    /// <summary>
    /// One line split into alternating text and tag pieces. Splits is edited by the repair passes
    /// while OriginalSplits keeps the split as first made.
    /// </summary>
    [System.Serializable]
    public class TaggedSentence
    {
        public List<string> OriginalSplits;
        public List<string> Splits;
        /// <summary>
        /// Per tag index, how many of that tag ApplyFix found in this line. Only tags already in
        /// the text are counted, not ones it inserts, because counting finishes before any insert.
        /// </summary>
        public int[] tagsCount;

        public string[] tags;
        /// <summary>
        /// Each entry of tags is expected in the form "&lt;name&gt;"; closing forms are built by
        /// inserting "/" right after the "&lt;".
        /// </summary>
        public TaggedSentence(string taggedText, string[] tags)
        {
            this.Splits = new List<string>(SplitIntoStringAndTags(taggedText, tags));
            // A separate list, so later edits to Splits leave it unchanged.
            this.OriginalSplits = new List<string>(this.Splits);
            this.tags = tags;
            this.tagsCount = new int[tags.Length];
        }
        /// <summary>
        /// Runs on the reversed piece list, so index 0 is the end of the line and the last element
        /// its start. bSearchMode comes in true when an earlier line left this tag open, and the
        /// return value tells the next line whether to keep searching.
        /// </summary>
        public virtual bool ApplyFix(int tagIndex, int currentTagsCount, bool bSearchMode)
        {
            int i = 0;
            bool bAdjacentPairTag = false;
            //The detection
            for (i = 0; i < this.Splits.Count; i++)
            {
                if (this.IsATag(this.Splits[i]))
                {
                    //We found the sought after tag
                    int itag = GetTagIndexFromTagsArray(this.Splits[i], this.tags);
                    if (tagIndex == itag)
                    {
                        this.tagsCount[tagIndex]++;
                        // When an earlier line left the tag open, its first occurrence here ends
                        // the search and marks that one extra tag must go at the end of this line.
                        if (bSearchMode)
                        {
                            bAdjacentPairTag = true;
                            bSearchMode = false;
                        }
                    }
                }
            }

            //We are on an open tag scheme
            bool bSchemeOpen = ((this.tagsCount[tagIndex] + currentTagsCount) % 2) != 0;
            //The tag name we are working with
            string sTagName = this.tags[tagIndex];
            //The fix
            if (bAdjacentPairTag)
            {
                // Index 0 of the reversed list becomes the end of the line once the list is
                // reversed back.
                this.Splits.Insert(0, sTagName);
            }

            if (bSearchMode)
            {
                // Search mode survives the loop only when this line has none of the tag, so the
                // whole line is wrapped: one tag at its end, one at its start. Searching then
                // continues on the next line.
                if (this.tagsCount[tagIndex] == 0)
                {
                    this.Splits.Insert(0, sTagName);
                    this.Splits.Add(sTagName);
                    return bSearchMode;
                }
                // With an even running total the tag goes to the line's end and searching stops;
                // with an odd one it is appended, which lands at the line's start.
                if (bSchemeOpen == false)
                {
                    bSearchMode = false;
                    this.Splits.Insert(0, sTagName);
                    return bSearchMode;
                }
                this.Splits.Add(sTagName);
                return bSearchMode;
            }
            // A line that leaves the tag open (odd total including earlier lines) gets a tag at
            // its start, and the next line searches. Example with tags {"<b>"}: "x<b>y" becomes
            // "<b>x<b>y", which renumbering turns into "<b>x</b>y".
            if (bSchemeOpen)
            {
                bSearchMode = true;
                this.Splits.Add(sTagName);
                return bSearchMode;
            }
            return bSearchMode;
        }
        public virtual void Reverse()
        {
            this.Splits.Reverse();
        }
        /// <summary>
        /// Any piece starting with '&lt;' and ending with '&gt;' counts, whether or not it appears
        /// in tags. An empty piece never does.
        /// </summary>
        public virtual bool IsATag(string str)
        {
            if (str.Length <= 0)
                return false;
            if (str[0] == '<' && str[str.Length - 1] == '>')
                return true;
            return false;
        }

        /// <summary>
        /// Rewrites every occurrence of the tag in order: all "/" are stripped, then even-numbered
        /// occurrences get "/" after "&lt;" to become closing tags. currentCount carries the total
        /// from earlier lines, and the new total is returned. E.g. "&lt;b&gt;x&lt;b&gt;" starting
        /// at 0 gives "&lt;b&gt;x&lt;/b&gt;" and returns 2.
        /// </summary>
        public virtual int IdentifyTagsStartingAndEnding(int tagIndex, int currentCount)
        {
            int newCount = currentCount;
            int i = 0;
            for (i = 0; i < this.Splits.Count; i++)
            {
                if (this.IsATag(this.Splits[i]))
                {
                    //We found the sought after tag
                    int itag = GetTagIndexFromTagsArray(this.Splits[i], this.tags);
                    if (tagIndex == itag)
                    {
                        newCount++;
                        //In this sense we override whatever is inside the bracket....
                        this.Splits[i] = this.Splits[i].Replace("/", "");
                        if (((newCount) % 2) == 0)
                        {
                            this.Splits[i] = this.Splits[i].Insert(1, "/");
                        }
                    }
                }
            }
            return newCount;
        }
        /// <summary>
        /// Concatenates the pieces with no separators, giving the line text after the repairs.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder strbuilder = new System.Text.StringBuilder();
            int i;
            for (i = 0; i < this.Splits.Count; i++)
            {
                strbuilder.Append(this.Splits[i]);
            }
            return strbuilder.ToString();
        }
    };

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    /// <summary>
    /// Unity calls this when inspector values change, so the two toggles work as editor triggers on
    /// the text field.
    /// </summary>
    public virtual void OnValidate()
    {
        if (ToArabic)
        {
            ToArabic = false;
            converted = kConverter.TextToRTL(text, 100f, new GUIStyle(), false, false, false, this);
        }
        if (PAR)
        {
            PAR = false;
            // The bracket result is only logged, not stored in a field.
            RenderSharp.Debug.Log(FixParenthesis(text, PAR_types));
        }
    }

    /// <summary>
    /// This tries to fix syntax errors for the tagged string. It assumes that these tags are not intended to do something complex.
    /// Hence the tags are closed at the closest instance they are open.
    /// </summary>
    public static string FixParenthesis(string str, string parenthesis)
    {
        int iCurrent = 0;
        int i = 0;
        // The counts are reset at the start of each line, so parity does not carry from one line
        // into the next.
        int[] parCount = new int[parenthesis.Length / 2];
        string[] lines = str.Split('\n');

        List<string>[] lineSplits = new List<string>[lines.Length];
        //Split the sentences by parenthensis
        for (i = 0; i < lineSplits.Length; i++)
        {
            lineSplits[i] = SplitByCharacters(lines[i], parenthesis);
        }
        //Now identify parentheses
        int j;
        for (j = 0; j < lineSplits.Length; j++)
        {
            List<string> substrs = lineSplits[j];
            Array.Clear(parCount, 0, parCount.Length);
            // Pieces are visited from the line's end, so the last bracket of a kind becomes
            // closing, the one before it opening, and so on. With "()", "(a(b" becomes "(a)b".
            substrs.Reverse();
            for (i = 0; i < substrs.Count; i++)
            {
                if (substrs[i].Length == 1)
                {
                    // Only single-character pieces can be brackets, since SplitByCharacters emits
                    // each delimiter alone. The character's index divided by 2 picks its pair, so
                    // parenthesis must consist of opening/closing pairs.
                    iCurrent = parenthesis.IndexOf(substrs[i]);
                    if (iCurrent >= 0)
                    {
                        int whichpar = iCurrent / 2;
                        parCount[whichpar]++;
                        // Odd counts, counted from the line's end, become the closing character;
                        // even counts become the opening one.
                        if (parCount[whichpar] % 2 == 0)
                        {
                            substrs[i] = parenthesis[whichpar * 2].ToString();
                        }
                        else
                        {
                            substrs[i] = parenthesis[whichpar * 2 + 1].ToString();
                        }
                    }
                }
            }
            // Restores the original order in place, so lineSplits now holds the rewritten pieces.
            substrs.Reverse();
        }

        //recompose the string
        int linecount;
        System.Text.StringBuilder strbuilder = new System.Text.StringBuilder();
        linecount = lineSplits.Length;
        j = 0;
        for (i = 0; i < linecount; i++)
        {
            for (j = 0; j < lineSplits[i].Count; j++)
            {
                strbuilder.Append(lineSplits[i][j]);
            }
            // Lines are rejoined with "\n" and no trailing newline, matching the earlier split.
            if (i < (linecount - 1))
            {
                strbuilder.Append("\n");
            }
        }

        return strbuilder.ToString();
    }
    /// <summary>
    /// Cuts str at every character found in characters, emitting the text before it (even when
    /// empty) and the character as its own piece. Trailing text is added only if non-empty. E.g.
    /// "(a" with "()" gives "", "(", "a"; an empty str gives an empty list.
    /// </summary>
    public static List<string> SplitByCharacters(string str, string characters)
    {
        int i = 0;
        int currentStart = 0;
        List<string> names = new List<string>();

        for (i = 0; i < str.Length; i++)
        {
            if (characters.Contains(str[i].ToString()))
            {
                names.Add(str.Substring(currentStart, i - currentStart));
                names.Add(str[i].ToString());
                currentStart = i + 1;
            }
        }
        if (currentStart < i)
        {
            names.Add(str.Substring(currentStart, i - currentStart));
        }

        return names;
    }
    /// <summary>
    /// Entry point for tag repair: the text is split into lines, repaired, and rejoined with "\n".
    /// </summary>
    public static string FixTags(string arabicText, string[] tags)
    {
        List<TaggedSentence> lines = SplitIntoLines(arabicText, tags);
        //Debug
        HTMLTagsFixer tagsFixer = FindObjectOfType<HTMLTagsFixer>();
        if (tagsFixer != null)
        {
            tagsFixer.sentences = lines;
        }
        return BuildStringFromLines(lines);
    }
    /// <summary>
    /// Slashes are removed before the exact comparison, so "&lt;/b&gt;" and "&lt;b&gt;" give the
    /// same index. -1 means the piece is not one of the tags.
    /// </summary>
    public static int GetTagIndexFromTagsArray(string tag, string[] tags)
    {
        tag = tag.Replace("/", "");
        int i;

        for (i = 0; i < tags.Length; i++)
        {
            if (tag == tags[i])
            {
                return i;
            }
        }

        return -1;
    }
    public static string BuildStringFromLines(List<TaggedSentence> lines)
    {
        System.Text.StringBuilder strbuilder = new System.Text.StringBuilder();
        int linecount = lines.Count;
        int i;
        for (i = 0; i < linecount; i++)
        {
            strbuilder.Append(lines[i].ToString() + (i < (linecount - 1) ? "\n" : ""));
        }

        return strbuilder.ToString();
    }
    /// <summary>
    /// For each line: build a TaggedSentence, reverse it, run ApplyFix per tag, restore the order.
    /// TagsCount and SearchMode are per tag and carried from line to line, so line order matters.
    /// </summary>
    public static List<TaggedSentence> SplitIntoLines(string taggedSentences, string[] tags)
    {
        string[] lines = taggedSentences.Split('\n');
        List<TaggedSentence> taggedLines = new List<TaggedSentence>(lines.Length);
        int[] TagsCount = new int[tags.Length];
        int i;
        int j;
        bool[] SearchMode = new bool[tags.Length];

        for (i = 0; i < lines.Length; i++)
        {
            //Prepare
            TaggedSentence taggedSentence = new TaggedSentence(lines[i], tags);
            taggedSentence.Reverse();
            //Do fix
            for (j = 0; j < tags.Length; j++)
            {
                SearchMode[j] = taggedSentence.ApplyFix(j, TagsCount[j], SearchMode[j]);
                // Adds only the tags found in the line, not those ApplyFix inserted.
                TagsCount[j] += taggedSentence.tagsCount[j];
            }
            //Finish
            taggedSentence.Reverse();
            taggedLines.Add(taggedSentence);
        }

        // Must follow the loop, since renumbering needs the inserted tags in place and counts
        // across all lines.
        taggedLines = IdentifyTagsStartingAndEnding(taggedLines, tags);

        return taggedLines;
    }

    /// <summary>
    /// Per tag, the occurrence count continues from one line into the next, so a tag opened on one
    /// line can close on a later one. The lines are changed in place and the same list is returned.
    /// </summary>
    public static List<TaggedSentence> IdentifyTagsStartingAndEnding(List<TaggedSentence> taggedString, string[] tags)
    {
        int[] TagsCount = new int[tags.Length];
        int i;
        int j;
        for (i = 0; i < taggedString.Count; i++)//sortonként 
        {
            for (j = 0; j < tags.Length; j++)//minden tag-en végig iterálva
            {
                TagsCount[j] = taggedString[i].IdentifyTagsStartingAndEnding(j, TagsCount[j]);
            }
        }
        return taggedString;
    }

    /// <summary>
    /// Splits the text right after each tag or its closing form using a lookbehind pattern; tags
    /// {"&lt;b&gt;"} give "(?&lt;=&lt;b&gt;|&lt;/b&gt;)". Each resulting piece ends with at most
    /// one tag, which is then separated from the text before it. "x&lt;b&gt;y" yields "x",
    /// "&lt;b&gt;", "y".
    /// </summary>
    public static string[] SplitIntoStringAndTags(string taggedText, string[] genericTags)
    {
        string searchpattern = "(?<=";
        int i;
        for (i = 0; i < genericTags.Length; i++)
        {
            searchpattern += genericTags[i] + "|" + genericTags[i].Insert(1, "/");
            if (i < (genericTags.Length - 1))
            {
                searchpattern += "|";
            }
        }
        searchpattern += ")";

        string[] splits = Regex.Split(taggedText, searchpattern);

        List<string> newSplits = new List<string>(splits.Length * 2);

        for (i = 0; i < splits.Length; i++)
        {
            // Uses the first '<' and the first '>' in the piece. A piece without a tag, including
            // an empty one, is kept as is.
            int itaginit = splits[i].IndexOf("<");
            int itagend = splits[i].IndexOf(">");
            if (itagend > itaginit && itaginit >= 0)
            {
                string tag = splits[i].Substring(itaginit, (itagend - itaginit) + 1);
                string str = splits[i].Remove(itaginit, (itagend - itaginit) + 1);
                // Text before the tag is emitted first. When the tag starts the piece, any text
                // after it follows the tag.
                if (itaginit > 0)
                {

                    if (str.Length > 0)
                    {
                        newSplits.Add(str);
                    }
                    newSplits.Add(tag);
                }
                else {

                    newSplits.Add(tag);
                    if (str.Length > 0)
                    {
                        newSplits.Add(str);
                    }
                }

            }
            else
            {
                newSplits.Add(splits[i]);
            }

        }
        return newSplits.ToArray();
    }
}
