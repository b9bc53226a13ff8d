/*
 * Converts between the name endings used by one of eight suffix sets and a shared group of common
 * forms, with every ending fetched by number from StringTable. MapLocalizedFolderName picks the set from
 * totalCount and runs two passes. The first pass rewrites the caller's name to a common form when
 * the name ends with one of that set's suffixes. The second pass maps whatever common form the
 * name now ends with back to the set's own suffix, which it returns. Both passes walk the same
 * nine slots in the same order, so slot n of the rewrite lines up with slot n of the return. The
 * only state read is totalCount, and the only state written is the caller's variable passed by
 * ref.
 */
using System;
using System.Windows.Forms;
using App.Resources;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Returns the selected set's suffix for the common form the name ends with. It returns an
        /// empty string when no slot matches, or when totalCount is not 1 through 8. Because
        /// fileName is passed by ref, a hit in the first pass replaces the caller's whole value
        /// with the common-form text, not just its ending, so the caller sees only that common form
        /// after the call.
        /// </summary>
        private string MapLocalizedFolderName(ref string fileName)
        {
            // Empty is the result on every unmatched path. That includes a totalCount of 0, a
            // negative value or a value above 8, where the name is left untouched and no resource
            // is looked up.
            string ext = string.Empty;

            // Each branch has the same two-pass shape and differs only in the resource numbers of
            // its nine format suffixes. The common forms 36944, 36971, 36982, 36995, 37008, 2682,
            // 2529, 4175 and 3388 are the same in all eight branches and sit in the same slots.
            if (totalCount == 1)
            {
                // First pass: a case-sensitive, culture-sensitive ending test against this set's
                // nine suffixes. The else-if chain stops at the first hit, so if one suffix is
                // also the ending of a later one, the earlier slot wins. A null fileName throws a
                // NullReferenceException here, at the first EndsWith call.
                if (fileName.EndsWith(StringTable.Get(35927)))
                    fileName = StringTable.Get(36944);
                else if (fileName.EndsWith(StringTable.Get(35962)))
                    fileName = StringTable.Get(36971);
                else if (fileName.EndsWith(StringTable.Get(35983)))
                    fileName = StringTable.Get(36982);
                else if (fileName.EndsWith(StringTable.Get(36006)))
                    fileName = StringTable.Get(36995);
                else if (fileName.EndsWith(StringTable.Get(36025)))
                    fileName = StringTable.Get(37008);
                else if (fileName.EndsWith(StringTable.Get(36069)))
                    fileName = StringTable.Get(2682);
                else if (fileName.EndsWith(StringTable.Get(36056)))
                    fileName = StringTable.Get(2529);
                else if (fileName.EndsWith(StringTable.Get(37029)))
                    fileName = StringTable.Get(4175);
                else if (fileName.EndsWith(StringTable.Get(37040)))
                    fileName = StringTable.Get(3388);

                // The second pass runs whether or not the first pass rewrote the name, so a name
                // that already ends with a common form also receives this set's suffix. The name
                // is lowercased with the current culture, but the stored common text is compared
                // as is, so the match ignores case only as far as that text is itself lowercase.
                if (fileName.ToLower().EndsWith(StringTable.Get(36944)))
                {
                    // Each result is the exact suffix the first pass tested in the same slot, so a
                    // name round-trips. Example: with totalCount 1, a name ending with text 35962
                    // becomes text 36971 above, and unless 36944 is an ending of 36971, this chain
                    // returns text 35962.
                    ext = StringTable.Get(35927);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36971)))
                {
                    ext = StringTable.Get(35962);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36982)))
                {
                    ext = StringTable.Get(35983);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36995)))
                {
                    ext = StringTable.Get(36006);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(37008)) || fileName.ToLower().EndsWith(StringTable.Get(37057)))
                {
                    // The fifth slot accepts two common forms, 37008 and 37057, and both give this
                    // set's fifth suffix. The first pass only ever writes 37008, so 37057 is
                    // reached only when the incoming name already ends with it.
                    ext = StringTable.Get(36025);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2682)))
                {
                    // The sixth and seventh slots test 36069 and then 36056, which is the same
                    // order the first pass used, so slot pairing holds even though the resource
                    // numbers are not ascending.
                    ext = StringTable.Get(36069);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2529)))
                {
                    ext = StringTable.Get(36056);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(4175)))
                {
                    ext = StringTable.Get(37029);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(3388)))
                {
                    ext = StringTable.Get(37040);
                }
            }
            else if (totalCount == 2)
            {
                // Second set, same slot order with its own suffix numbers. For example, a name
                // ending with text 36100 becomes common form 36944, and the call returns 36100
                // again.
                if (fileName.EndsWith(StringTable.Get(36100)))
                    fileName = StringTable.Get(36944);
                else if (fileName.EndsWith(StringTable.Get(36137)))
                    fileName = StringTable.Get(36971);
                else if (fileName.EndsWith(StringTable.Get(36174)))
                    fileName = StringTable.Get(36982);
                else if (fileName.EndsWith(StringTable.Get(36201)))
                    fileName = StringTable.Get(36995);
                else if (fileName.EndsWith(StringTable.Get(37066)))
                    fileName = StringTable.Get(37008);
                else if (fileName.EndsWith(StringTable.Get(36243)))
                    fileName = StringTable.Get(2682);
                else if (fileName.EndsWith(StringTable.Get(36222)))
                    fileName = StringTable.Get(2529);
                else if (fileName.EndsWith(StringTable.Get(37099)))
                    fileName = StringTable.Get(4175);
                else if (fileName.EndsWith(StringTable.Get(37112)))
                    fileName = StringTable.Get(3388);

                // The first pass here is case-sensitive, so a name whose ending differs in case
                // from text 36100 skips the rewrite. It then yields a suffix only if it already
                // ends with one of the common forms.
                if (fileName.ToLower().EndsWith(StringTable.Get(36944)))
                {
                    ext = StringTable.Get(36100);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36971)))
                {
                    ext = StringTable.Get(36137);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36982)))
                {
                    ext = StringTable.Get(36174);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36995)))
                {
                    ext = StringTable.Get(36201);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(37008)) || fileName.ToLower().EndsWith(StringTable.Get(37057)))
                {
                    // The alternate common form 37057 is accepted here as in every set and maps to
                    // this set's fifth suffix, 37066.
                    ext = StringTable.Get(37066);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2682)))
                {
                    ext = StringTable.Get(36243);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2529)))
                {
                    ext = StringTable.Get(36222);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(4175)))
                {
                    ext = StringTable.Get(37099);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(3388)))
                {
                    ext = StringTable.Get(37112);
                }
            }
            else if (totalCount == 3)
            {
                // Third set. Its sixth slot tests 36375 and its seventh tests 36358, in the same
                // order as the common forms 2682 and 2529 they map to.
                if (fileName.EndsWith(StringTable.Get(37123)))
                    fileName = StringTable.Get(36944);
                else if (fileName.EndsWith(StringTable.Get(36295)))
                    fileName = StringTable.Get(36971);
                else if (fileName.EndsWith(StringTable.Get(36318)))
                    fileName = StringTable.Get(36982);
                else if (fileName.EndsWith(StringTable.Get(36341)))
                    fileName = StringTable.Get(36995);
                else if (fileName.EndsWith(StringTable.Get(37160)))
                    fileName = StringTable.Get(37008);
                else if (fileName.EndsWith(StringTable.Get(36375)))
                    fileName = StringTable.Get(2682);
                else if (fileName.EndsWith(StringTable.Get(36358)))
                    fileName = StringTable.Get(2529);
                else if (fileName.EndsWith(StringTable.Get(37197)))
                    fileName = StringTable.Get(4175);
                else if (fileName.EndsWith(StringTable.Get(37214)))
                    fileName = StringTable.Get(3388);

                // A name that the first pass rewrote to common form n always matches here at slot
                // n or earlier, provided StringTable.Get gives the same text each time for the
                // same number.
                if (fileName.ToLower().EndsWith(StringTable.Get(36944)))
                {
                    ext = StringTable.Get(37123);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36971)))
                {
                    ext = StringTable.Get(36295);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36982)))
                {
                    ext = StringTable.Get(36318);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36995)))
                {
                    ext = StringTable.Get(36341);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(37008)) || fileName.ToLower().EndsWith(StringTable.Get(37057)))
                {
                    // The fifth slot again accepts 37057 as an alternate common form and returns
                    // 37160.
                    ext = StringTable.Get(37160);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2682)))
                {
                    ext = StringTable.Get(36375);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2529)))
                {
                    ext = StringTable.Get(36358);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(4175)))
                {
                    ext = StringTable.Get(37197);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(3388)))
                {
                    ext = StringTable.Get(37214);
                }
            }
            else if (totalCount == 4)
            {
                // Fourth set. Its seventh suffix, 36522, is the same resource the seventh set uses
                // in that slot, so names with that ending map the same way under both totalCount
                // values.
                if (fileName.EndsWith(StringTable.Get(36392)))
                    fileName = StringTable.Get(36944);
                else if (fileName.EndsWith(StringTable.Get(36433)))
                    fileName = StringTable.Get(36971);
                else if (fileName.EndsWith(StringTable.Get(36470)))
                    fileName = StringTable.Get(36982);
                else if (fileName.EndsWith(StringTable.Get(36505)))
                    fileName = StringTable.Get(36995);
                else if (fileName.EndsWith(StringTable.Get(37229)))
                    fileName = StringTable.Get(37008);
                else if (fileName.EndsWith(StringTable.Get(36543)))
                    fileName = StringTable.Get(2682);
                else if (fileName.EndsWith(StringTable.Get(36522)))
                    fileName = StringTable.Get(2529);
                else if (fileName.EndsWith(StringTable.Get(37266)))
                    fileName = StringTable.Get(4175);
                else if (fileName.EndsWith(StringTable.Get(37279)))
                    fileName = StringTable.Get(3388);

                // The returns below mirror the first pass slot for slot. For example, common form
                // 2682 gives 36543, the suffix that the first pass rewrote to 2682.
                if (fileName.ToLower().EndsWith(StringTable.Get(36944)))
                {
                    ext = StringTable.Get(36392);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36971)))
                {
                    ext = StringTable.Get(36433);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36982)))
                {
                    ext = StringTable.Get(36470);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36995)))
                {
                    ext = StringTable.Get(36505);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(37008)) || fileName.ToLower().EndsWith(StringTable.Get(37057)))
                {
                    ext = StringTable.Get(37229);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2682)))
                {
                    ext = StringTable.Get(36543);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2529)))
                {
                    ext = StringTable.Get(36522);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(4175)))
                {
                    ext = StringTable.Get(37266);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(3388)))
                {
                    ext = StringTable.Get(37279);
                }
            }
            else if (totalCount == 5)
            {
                // Fifth set. Its seventh slot uses 36358, shared with the third and sixth sets,
                // and its sixth slot uses 36624, shared with the sixth set, so those endings are
                // treated alike under each of those totalCount values.
                if (fileName.EndsWith(StringTable.Get(36562)))
                    fileName = StringTable.Get(36944);
                else if (fileName.EndsWith(StringTable.Get(36585)))
                    fileName = StringTable.Get(36971);
                else if (fileName.EndsWith(StringTable.Get(36598)))
                    fileName = StringTable.Get(36982);
                else if (fileName.EndsWith(StringTable.Get(36611)))
                    fileName = StringTable.Get(36995);
                else if (fileName.EndsWith(StringTable.Get(37290)))
                    fileName = StringTable.Get(37008);
                else if (fileName.EndsWith(StringTable.Get(36624)))
                    fileName = StringTable.Get(2682);
                else if (fileName.EndsWith(StringTable.Get(36358)))
                    fileName = StringTable.Get(2529);
                else if (fileName.EndsWith(StringTable.Get(37305)))
                    fileName = StringTable.Get(4175);
                else if (fileName.EndsWith(StringTable.Get(37324)))
                    fileName = StringTable.Get(3388);

                // Because 36358 is both tested and returned in the seventh slot here, a name
                // ending with it comes back with the same suffix under totalCount 3, 5 or 6.
                if (fileName.ToLower().EndsWith(StringTable.Get(36944)))
                {
                    ext = StringTable.Get(36562);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36971)))
                {
                    ext = StringTable.Get(36585);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36982)))
                {
                    ext = StringTable.Get(36598);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36995)))
                {
                    ext = StringTable.Get(36611);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(37008)) || fileName.ToLower().EndsWith(StringTable.Get(37057)))
                {
                    // The fifth slot returns 37290 for either common form 37008 or 37057.
                    ext = StringTable.Get(37290);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2682)))
                {
                    ext = StringTable.Get(36624);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2529)))
                {
                    ext = StringTable.Get(36358);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(4175)))
                {
                    ext = StringTable.Get(37305);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(3388)))
                {
                    ext = StringTable.Get(37324);
                }
            }
            else if (totalCount == 6)
            {
                // Sixth set. Only its first five and last two suffix numbers are its own, because
                // slots six and seven reuse 36624 and 36358 from the fifth set.
                if (fileName.EndsWith(StringTable.Get(36643)))
                    fileName = StringTable.Get(36944);
                else if (fileName.EndsWith(StringTable.Get(36680)))
                    fileName = StringTable.Get(36971);
                else if (fileName.EndsWith(StringTable.Get(36695)))
                    fileName = StringTable.Get(36982);
                else if (fileName.EndsWith(StringTable.Get(36708)))
                    fileName = StringTable.Get(36995);
                else if (fileName.EndsWith(StringTable.Get(37349)))
                    fileName = StringTable.Get(37008);
                else if (fileName.EndsWith(StringTable.Get(36624)))
                    fileName = StringTable.Get(2682);
                else if (fileName.EndsWith(StringTable.Get(36358)))
                    fileName = StringTable.Get(2529);
                else if (fileName.EndsWith(StringTable.Get(37382)))
                    fileName = StringTable.Get(4175);
                else if (fileName.EndsWith(StringTable.Get(37399)))
                    fileName = StringTable.Get(3388);

                // As in every set, an unmatched name falls through all nine tests and leaves ext
                // empty.
                if (fileName.ToLower().EndsWith(StringTable.Get(36944)))
                {
                    ext = StringTable.Get(36643);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36971)))
                {
                    ext = StringTable.Get(36680);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36982)))
                {
                    ext = StringTable.Get(36695);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36995)))
                {
                    ext = StringTable.Get(36708);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(37008)) || fileName.ToLower().EndsWith(StringTable.Get(37057)))
                {
                    // The fifth slot returns 37349 for either common form.
                    ext = StringTable.Get(37349);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2682)))
                {
                    ext = StringTable.Get(36624);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2529)))
                {
                    ext = StringTable.Get(36358);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(4175)))
                {
                    ext = StringTable.Get(37382);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(3388)))
                {
                    ext = StringTable.Get(37399);
                }
            }
            else if (totalCount == 7)
            {
                // Seventh set. Its seventh slot reuses 36522 from the fourth set, while its other
                // slots use numbers not seen in any other branch.
                if (fileName.EndsWith(StringTable.Get(36719)))
                    fileName = StringTable.Get(36944);
                else if (fileName.EndsWith(StringTable.Get(36734)))
                    fileName = StringTable.Get(36971);
                else if (fileName.EndsWith(StringTable.Get(36765)))
                    fileName = StringTable.Get(36982);
                else if (fileName.EndsWith(StringTable.Get(36796)))
                    fileName = StringTable.Get(36995);
                else if (fileName.EndsWith(StringTable.Get(37414)))
                    fileName = StringTable.Get(37008);
                else if (fileName.EndsWith(StringTable.Get(36807)))
                    fileName = StringTable.Get(2682);
                else if (fileName.EndsWith(StringTable.Get(36522)))
                    fileName = StringTable.Get(2529);
                else if (fileName.EndsWith(StringTable.Get(37441)))
                    fileName = StringTable.Get(4175);
                else if (fileName.EndsWith(StringTable.Get(37458)))
                    fileName = StringTable.Get(3388);

                // The mapping back follows the first pass's slot order. For example, common form
                // 4175 gives 37441, the suffix tested in the eighth slot above.
                if (fileName.ToLower().EndsWith(StringTable.Get(36944)))
                {
                    ext = StringTable.Get(36719);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36971)))
                {
                    ext = StringTable.Get(36734);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36982)))
                {
                    ext = StringTable.Get(36765);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36995)))
                {
                    ext = StringTable.Get(36796);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(37008)) || fileName.ToLower().EndsWith(StringTable.Get(37057)))
                {
                    // The fifth slot returns 37414 for either common form.
                    ext = StringTable.Get(37414);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2682)))
                {
                    ext = StringTable.Get(36807);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2529)))
                {
                    ext = StringTable.Get(36522);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(4175)))
                {
                    ext = StringTable.Get(37441);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(3388)))
                {
                    ext = StringTable.Get(37458);
                }
            }
            else if (totalCount == 8)
            {
                // Eighth and last set that is handled. A totalCount above 8 never reaches any of
                // these tests and returns the empty string with fileName unchanged.
                if (fileName.EndsWith(StringTable.Get(36824)))
                    fileName = StringTable.Get(36944);
                else if (fileName.EndsWith(StringTable.Get(36843)))
                    fileName = StringTable.Get(36971);
                else if (fileName.EndsWith(StringTable.Get(36862)))
                    fileName = StringTable.Get(36982);
                else if (fileName.EndsWith(StringTable.Get(36879)))
                    fileName = StringTable.Get(36995);
                else if (fileName.EndsWith(StringTable.Get(37467)))
                    fileName = StringTable.Get(37008);
                else if (fileName.EndsWith(StringTable.Get(36919)))
                    fileName = StringTable.Get(2682);
                else if (fileName.EndsWith(StringTable.Get(36900)))
                    fileName = StringTable.Get(2529);
                else if (fileName.EndsWith(StringTable.Get(37486)))
                    fileName = StringTable.Get(4175);
                else if (fileName.EndsWith(StringTable.Get(37503)))
                    fileName = StringTable.Get(3388);

                // The mapping back mirrors the eighth set's own suffixes. For example, a name
                // rewritten to common form 3388 returns 37503.
                if (fileName.ToLower().EndsWith(StringTable.Get(36944)))
                {
                    ext = StringTable.Get(36824);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36971)))
                {
                    ext = StringTable.Get(36843);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36982)))
                {
                    ext = StringTable.Get(36862);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(36995)))
                {
                    ext = StringTable.Get(36879);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(37008)) || fileName.ToLower().EndsWith(StringTable.Get(37057)))
                {
                    // The fifth slot returns 37467 for either common form.
                    ext = StringTable.Get(37467);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2682)))
                {
                    ext = StringTable.Get(36919);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(2529)))
                {
                    ext = StringTable.Get(36900);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(4175)))
                {
                    ext = StringTable.Get(37486);
                }
                else if (fileName.ToLower().EndsWith(StringTable.Get(3388)))
                {
                    ext = StringTable.Get(37503);
                }
            }

            // An empty return means the first pass matched nothing, so the caller's name still
            // holds its original value. A non-empty return comes with fileName holding either the
            // common form written by the first pass or the caller's own value, when that value
            // already ended with a common form.
            return ext;
        }
    }
}
