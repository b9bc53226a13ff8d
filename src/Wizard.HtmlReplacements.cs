/*
 * Rewrites a message's HTML body in place by running one of two fixed tables of find-and-replace
 * pairs over it, each row naming its search text and replacement by string table id. CleanText
 * probes the text for marker strings to choose a table, and ApplyReplacements walks the chosen
 * table row by row, each row working on the output of the one before. Both methods share the
 * caller's string through ref, so it is updated after every row.
 */
using System;
using App.Resources;

namespace QuadeRio
{
    public partial class Wizard
    {
        // Marks a replacement that removes the matched text.
        private const int NoText = -1;

        // Replacements for text that is a full HTML document: pairs of string table ids (search, replacement).
        private static readonly int[,] documentReplacements =
        {
            { 37597, 37610 }, { 37613, 37626 }, { 37629, 37642 }, { 37645, 37658 },
            { 37661, 37674 }, { 37677, 37690 }, { 37693, 37706 }, { 37709, 37722 },
            { 37725, 37738 }, { 37741, 37754 }, { 37757, 37770 }, { 37773, 37786 },
            { 37789, NoText }, { 37802, 37815 }, { 37818, 37831 }, { 37834, 37847 },
            { 37850, 37863 }, { 37866, 37879 }, { 37882, 37895 }, { 37898, 37911 },
            { 37914, 37927 }, { 37930, 37943 }, { 37946, 37959 }, { 37962, 37975 },
            { 37978, 37991 }, { 37994, 38007 }, { 38010, 38023 }, { 38026, 38039 },
            { 38042, 38055 }, { 38058, 38071 }, { 38074, 38087 }, { 38090, 38103 },
            { 38106, 38119 }, { 38122, 38135 }, { 38138, 38151 }, { 38154, 38167 },
            { 38170, 38183 }, { 38186, 38199 }, { 38202, 38215 }, { 38218, 38231 },
            { 38234, 38247 }, { 38250, 38263 }, { 38266, 38279 }, { 38282, 38295 },
            { 38298, 38311 }, { 38314, 38327 }, { 38330, 38343 }, { 38346, 38359 },
            { 38362, 38375 }, { 38378, 38391 }, { 38394, 38407 }, { 38410, 38423 },
            { 38426, 38439 }, { 38442, 38455 }, { 38458, NoText }, { 38471, 38484 },
            { 38487, 38500 }, { 38503, 38516 }, { 38519, 38532 }, { 38535, 38548 },
            { 38551, 38564 }, { 38567, 38580 }, { 38583, 38596 }, { 38599, 38612 },
            { 38615, 38628 }, { 38631, 38644 }, { 38647, 38660 }, { 38663, 38676 },
            { 38679, 38692 }, { 38695, 38708 }, { 38711, 38724 }, { 38727, 38740 },
            { 38743, 38756 }, { 38759, 38772 }, { 38775, 38788 }, { 38791, 38804 },
            { 38807, 38820 }, { 38823, 38836 }, { 38839, 38852 }, { 38855, 38868 },
            { 38871, 38884 }, { 38887, 38900 }, { 38903, 38916 }, { 38919, 38932 },
            { 38935, 38948 }, { 38951, 38964 }, { 38967, 38980 }, { 38983, 38996 },
            { 38999, 39012 }, { 39015, 39028 }, { 39031, 39044 }, { 39047, 39060 },
            { 39063, 39076 }, { 39079, 39092 }, { 39095, 39108 }, { 39111, NoText },
            { 39130, NoText }, { 9819, 7097 }
        };

        // Replacements for text that holds only an HTML fragment: pairs of string table ids (search, replacement).
        private static readonly int[,] fragmentReplacements =
        {
            { 39136, 39130 }, { 39147, 38375 }, { 39158, 38391 }, { 39169, 38407 },
            { 39180, 38423 }, { 39191, 38439 }, { 39202, 38455 }, { 39213, 38484 },
            { 39224, 38500 }, { 39235, 38516 }, { 39246, 38532 }, { 39257, 38548 },
            { 39268, NoText }, { 39279, 38612 }, { 39290, 38628 }, { 39301, 38644 },
            { 39312, 38660 }, { 39323, 38676 }, { 39334, 38692 }, { 39345, NoText },
            { 39356, 38724 }, { 39367, 38740 }, { 39378, 38247 }, { 39389, 38756 },
            { 39400, 38772 }, { 39411, 38788 }, { 39422, 38804 }, { 39433, 38820 },
            { 39444, 38836 }, { 39455, 38852 }, { 39466, 39130 }, { 39477, 38884 },
            { 39488, 38900 }, { 39499, 38916 }, { 39510, 38932 }, { 39521, 38948 },
            { 39532, 38964 }, { 39543, NoText }, { 39554, 38996 }, { 39565, 39012 },
            { 39576, 39028 }, { 39587, 39044 }, { 39598, 39060 }, { 39609, 39108 },
            { 39620, NoText }, { 39631, NoText }, { 39642, NoText }, { 39653, NoText },
            { 39664, NoText }, { 39675, NoText }, { 39686, NoText }, { 39697, 37754 },
            { 39708, NoText }, { 39719, NoText }, { 39730, 25759 }, { 39741, NoText },
            { 39752, NoText }, { 39763, NoText }, { 39774, NoText }, { 39785, NoText },
            { 39796, NoText }, { 39807, NoText }, { 39818, NoText }, { 39829, NoText },
            { 39840, 38007 }, { 39851, NoText }, { 39862, NoText }, { 39873, NoText },
            { 39884, 39895 }, { 39898, 9754 }, { 39909, 39920 }, { 39923, 39934 },
            { 39937, 9819 }, { 39948, 39959 }, { 39964, 39975 }, { 39978, 30002 },
            { 39989, 27165 }, { 40000, 40011 }, { 40014, 40025 }, { 40028, 39133 },
            { 40039, 1129 }, { 40050, 28647 }, { 40061, 30525 }, { 40072, 37594 },
            { 40083, 30537 }, { 40094, 40105 }, { 40108, 40119 }, { 40122, 40133 },
            { 40136, NoText }
        };

        /// <summary>
        /// Uses the document table when either of the first two markers appears and a third marker
        /// is also present. Text with the first markers but without the third stays unchanged,
        /// because the fragment branch is an else. Otherwise the fragment table runs only when its
        /// marker occurs after position 0.
        /// </summary>
        private void CleanText(ref string html)
        {
            // Every failure is caught and ignored, including the exception a null html raises at
            // the first IndexOf. html keeps whatever value it held when the exception occurred.
            try
            {
                // Both probes search from the start and ignore case, using ordinal comparison.
                if (html.IndexOf(StringTable.c4456793570587412cb22392b3187db61(37562), 0, StringComparison.OrdinalIgnoreCase) >= 0
                    || html.IndexOf(StringTable.c4456793570587412cb22392b3187db61(37583), 0, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // This probe uses the IndexOf overload that is case-sensitive and
                    // culture-sensitive, unlike the two probes above.
                    if (html.IndexOf(StringTable.c4456793570587412cb22392b3187db61(37594), 0) >= 0)
                    {
                        ApplyReplacements(ref html, documentReplacements);
                    }
                }
                else if (html.IndexOf(StringTable.c4456793570587412cb22392b3187db61(39133), 0) > 0)
                {
                    // The test above uses > 0, so a marker at the very first character does not
                    // count, and such text is left as is.
                    ApplyReplacements(ref html, fragmentReplacements);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Applies every row in table order with string.Replace, which replaces all ordinal
        /// occurrences. Order matters: each row sees text already changed by earlier rows, so a
        /// later search can match text an earlier replacement inserted. Example: on "abcab", a row
        /// whose search is "ab" and whose replacement is NoText yields "c".
        /// </summary>
        private static void ApplyReplacements(ref string html, int[,] replacements)
        {
            // GetLength(0) gives the row count; column 0 holds the search id and column 1 the
            // replacement id.
            for (int i = 0; i < replacements.GetLength(0); i++)
            {
                string search = StringTable.c4456793570587412cb22392b3187db61(replacements[i, 0]);
                // NoText skips the lookup and gives an empty replacement, so every match of the
                // search text is deleted.
                string replacement = replacements[i, 1] == NoText
                    ? ""
                    : StringTable.c4456793570587412cb22392b3187db61(replacements[i, 1]);
                // Assigning through ref updates the caller's variable at once. If a later row
                // throws, the rows already applied stay in the text that CleanText keeps.
                html = html.Replace(search, replacement);
            }
        }
    }
}
