/*
 * Declares project-wide global using directives, then three public, case-insensitive sets of
 * names, each filled from StringDecoder calls the first time the class is touched. The global
 * directives at the top apply to every C# file in the same compilation, so removing one can break
 * files that never mention it. The Timer alias makes a bare Timer in any file resolve to
 * System.Threading.Timer instead of the Windows Forms timer. Nothing in this file adds to, removes
 * from or reads the sets after construction, so any such use goes through their public fields.
 */
global using System.Buffers;
global using System.Collections.Concurrent;
global using System.Diagnostics;
global using System.Globalization;
global using System.Runtime.InteropServices;
global using System.Runtime.InteropServices.ComTypes;
global using System.Security.Cryptography;
global using System.Security.Cryptography.X509Certificates;
global using System.Text;
global using System.Text.Json;
global using System.Text.Json.Serialization;
global using System.Text.RegularExpressions;
global using System.Threading.Channels;
global using System.Threading.Tasks;
global using System.Windows.Forms;
global using Microsoft.Win32;
global using Timer = System.Threading.Timer;
global using System.Windows.Forms.VisualStyles;
global using System.Windows.Forms.Design;
global using System.Threading;
global using System.Drawing;
global using System.Drawing.Design;
global using System.Windows.Forms.Layout;
global using System.Drawing.Imaging;
global using System.Drawing.Text;
global using System.ComponentModel;
global using System.Drawing.Drawing2D;
global using System.Collections.Specialized;
global using System.Collections;
global using System.Diagnostics.CodeAnalysis;
global using System.Net;
global using System.Net.Http;
global using System.Net.Http.Json;
global using System.Net.Http.Headers;
global using System.Text.Encodings.Web;
global using System.Security.Principal;
global using System.Net.NetworkInformation;
global using Microsoft.Diagnostics.Tracing;
global using Microsoft.Diagnostics.Tracing.Session;
global using System.Net.Security;
global using System.Net.Sockets;
using RansomGuard;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using Microsoft.Diagnostics.Tracing.Parsers.Kernel;
using App.Text;

namespace App.Alerts
{
    /// <summary>
    /// All three fields are static readonly and built by collection initializers, so the
    /// StringDecoder calls run during type initialization, in the order written. If any of them
    /// throws, the first access to the class fails with a TypeInitializationException, and every
    /// later access fails the same way. Readonly fixes only the field reference: the HashSet
    /// contents can still change through the public fields. HashSet has no locking of its own, so
    /// code that writes to these sets while others read them must coordinate.
    /// </summary>
    public static class ExecutableLists
    {
        /// <summary>
        /// Holds the values returned by GetString50 through GetString236, 187 calls in all. Lookups
        /// use ordinal, case-insensitive comparison that ignores culture rules, so an entry equal
        /// to abc.exe also matches ABC.EXE or Abc.Exe. The initializer calls Add for each value,
        /// and HashSet.Add ignores a value already present under this comparer. Two decoder results
        /// that differ only in letter case therefore leave one entry, and Count can end up below
        /// 187.
        /// </summary>
        public static readonly HashSet<string> LolBinNamesPrimary = new(StringComparer.OrdinalIgnoreCase)
        {
            StringDecoder.GetString50(), StringDecoder.GetString51(), StringDecoder.GetString52(), StringDecoder.GetString53(), StringDecoder.GetString54(), StringDecoder.GetString55(),
            StringDecoder.GetString56(), StringDecoder.GetString57(), StringDecoder.GetString58(), StringDecoder.GetString59(), StringDecoder.GetString60(), StringDecoder.GetString61(),
            StringDecoder.GetString62(), StringDecoder.GetString63(), StringDecoder.GetString64(), StringDecoder.GetString65(), StringDecoder.GetString66(), StringDecoder.GetString67(),
            StringDecoder.GetString68(), StringDecoder.GetString69(), StringDecoder.GetString70(), StringDecoder.GetString71(), StringDecoder.GetString72(), StringDecoder.GetString73(),
            StringDecoder.GetString74(), StringDecoder.GetString75(), StringDecoder.GetString76(), StringDecoder.GetString77(), StringDecoder.GetString78(), StringDecoder.GetString79(),
            StringDecoder.GetString80(), StringDecoder.GetString81(), StringDecoder.GetString82(), StringDecoder.GetString83(), StringDecoder.GetString84(), StringDecoder.GetString85(),
            StringDecoder.GetString86(), StringDecoder.GetString87(), StringDecoder.GetString88(), StringDecoder.GetString89(), StringDecoder.GetString90(), StringDecoder.GetString91(),
            StringDecoder.GetString92(), StringDecoder.GetString93(), StringDecoder.GetString94(), StringDecoder.GetString95(), StringDecoder.GetString96(), StringDecoder.GetString97(),
            StringDecoder.GetString98(), StringDecoder.GetString99(), StringDecoder.GetString100(), StringDecoder.GetString101(), StringDecoder.GetString102(), StringDecoder.GetString103(),
            StringDecoder.GetString104(), StringDecoder.GetString105(), StringDecoder.GetString106(), StringDecoder.GetString107(), StringDecoder.GetString108(), StringDecoder.GetString109(),
            StringDecoder.GetString110(), StringDecoder.GetString111(), StringDecoder.GetString112(), StringDecoder.GetString113(), StringDecoder.GetString114(), StringDecoder.GetString115(),
            StringDecoder.GetString116(), StringDecoder.GetString117(), StringDecoder.GetString118(), StringDecoder.GetString119(), StringDecoder.GetString120(), StringDecoder.GetString121(),
            StringDecoder.GetString122(), StringDecoder.GetString123(), StringDecoder.GetString124(), StringDecoder.GetString125(), StringDecoder.GetString126(), StringDecoder.GetString127(),
            StringDecoder.GetString128(), StringDecoder.GetString129(), StringDecoder.GetString130(), StringDecoder.GetString131(), StringDecoder.GetString132(), StringDecoder.GetString133(),
            StringDecoder.GetString134(), StringDecoder.GetString135(), StringDecoder.GetString136(), StringDecoder.GetString137(), StringDecoder.GetString138(), StringDecoder.GetString139(),
            StringDecoder.GetString140(), StringDecoder.GetString141(), StringDecoder.GetString142(), StringDecoder.GetString143(), StringDecoder.GetString144(), StringDecoder.GetString145(),
            StringDecoder.GetString146(), StringDecoder.GetString147(), StringDecoder.GetString148(), StringDecoder.GetString149(), StringDecoder.GetString150(), StringDecoder.GetString151(),
            StringDecoder.GetString152(), StringDecoder.GetString153(), StringDecoder.GetString154(), StringDecoder.GetString155(), StringDecoder.GetString156(), StringDecoder.GetString157(),
            StringDecoder.GetString158(), StringDecoder.GetString159(), StringDecoder.GetString160(), StringDecoder.GetString161(), StringDecoder.GetString162(), StringDecoder.GetString163(),
            StringDecoder.GetString164(), StringDecoder.GetString165(), StringDecoder.GetString166(), StringDecoder.GetString167(), StringDecoder.GetString168(), StringDecoder.GetString169(),
            StringDecoder.GetString170(), StringDecoder.GetString171(), StringDecoder.GetString172(), StringDecoder.GetString173(), StringDecoder.GetString174(), StringDecoder.GetString175(),
            StringDecoder.GetString176(), StringDecoder.GetString177(), StringDecoder.GetString178(), StringDecoder.GetString179(), StringDecoder.GetString180(), StringDecoder.GetString181(),
            StringDecoder.GetString182(), StringDecoder.GetString183(), StringDecoder.GetString184(), StringDecoder.GetString185(), StringDecoder.GetString186(), StringDecoder.GetString187(),
            StringDecoder.GetString188(), StringDecoder.GetString189(), StringDecoder.GetString190(), StringDecoder.GetString191(), StringDecoder.GetString192(), StringDecoder.GetString193(),
            StringDecoder.GetString194(), StringDecoder.GetString195(), StringDecoder.GetString196(), StringDecoder.GetString197(), StringDecoder.GetString198(), StringDecoder.GetString199(),
            StringDecoder.GetString200(), StringDecoder.GetString201(), StringDecoder.GetString202(), StringDecoder.GetString203(), StringDecoder.GetString204(), StringDecoder.GetString205(),
            StringDecoder.GetString206(), StringDecoder.GetString207(), StringDecoder.GetString208(), StringDecoder.GetString209(), StringDecoder.GetString210(), StringDecoder.GetString211(),
            StringDecoder.GetString212(), StringDecoder.GetString213(), StringDecoder.GetString214(), StringDecoder.GetString215(), StringDecoder.GetString216(), StringDecoder.GetString217(),
            StringDecoder.GetString218(), StringDecoder.GetString219(), StringDecoder.GetString220(), StringDecoder.GetString221(), StringDecoder.GetString222(), StringDecoder.GetString223(),
            StringDecoder.GetString224(), StringDecoder.GetString225(), StringDecoder.GetString226(), StringDecoder.GetString227(), StringDecoder.GetString228(), StringDecoder.GetString229(),
            StringDecoder.GetString230(), StringDecoder.GetString231(), StringDecoder.GetString232(), StringDecoder.GetString233(), StringDecoder.GetString234(), StringDecoder.GetString235(),
            StringDecoder.GetString236()
        };

        /// <summary>
        /// Holds the values returned by GetString237 through GetString310, 74 calls, with the same
        /// ordinal, case-insensitive comparer and the same duplicate rule as the primary set. It is
        /// a separate instance, so a name found in both sets is stored twice. Contains on one set
        /// never consults the other, so a caller must check each set it cares about.
        /// </summary>
        public static readonly HashSet<string> LolBinNamesSecondary = new(StringComparer.OrdinalIgnoreCase)
        {
            StringDecoder.GetString237(), StringDecoder.GetString238(), StringDecoder.GetString239(), StringDecoder.GetString240(), StringDecoder.GetString241(), StringDecoder.GetString242(),
            StringDecoder.GetString243(), StringDecoder.GetString244(), StringDecoder.GetString245(), StringDecoder.GetString246(), StringDecoder.GetString247(), StringDecoder.GetString248(),
            StringDecoder.GetString249(), StringDecoder.GetString250(), StringDecoder.GetString251(), StringDecoder.GetString252(), StringDecoder.GetString253(), StringDecoder.GetString254(),
            StringDecoder.GetString255(), StringDecoder.GetString256(), StringDecoder.GetString257(), StringDecoder.GetString258(), StringDecoder.GetString259(), StringDecoder.GetString260(),
            StringDecoder.GetString261(), StringDecoder.GetString262(), StringDecoder.GetString263(), StringDecoder.GetString264(), StringDecoder.GetString265(), StringDecoder.GetString266(),
            StringDecoder.GetString267(), StringDecoder.GetString268(), StringDecoder.GetString269(), StringDecoder.GetString270(), StringDecoder.GetString271(), StringDecoder.GetString272(),
            StringDecoder.GetString273(), StringDecoder.GetString274(), StringDecoder.GetString275(), StringDecoder.GetString276(), StringDecoder.GetString277(), StringDecoder.GetString278(),
            StringDecoder.GetString279(), StringDecoder.GetString280(), StringDecoder.GetString281(), StringDecoder.GetString282(), StringDecoder.GetString283(), StringDecoder.GetString284(),
            StringDecoder.GetString285(), StringDecoder.GetString286(), StringDecoder.GetString287(), StringDecoder.GetString288(), StringDecoder.GetString289(), StringDecoder.GetString290(),
            StringDecoder.GetString291(), StringDecoder.GetString292(), StringDecoder.GetString293(), StringDecoder.GetString294(), StringDecoder.GetString295(), StringDecoder.GetString296(),
            StringDecoder.GetString297(), StringDecoder.GetString298(), StringDecoder.GetString299(), StringDecoder.GetString300(), StringDecoder.GetString301(), StringDecoder.GetString302(),
            StringDecoder.GetString303(), StringDecoder.GetString304(), StringDecoder.GetString305(), StringDecoder.GetString306(), StringDecoder.GetString307(), StringDecoder.GetString308(),
            StringDecoder.GetString309(), StringDecoder.GetString310()
        };

        /// <summary>
        /// Holds the values returned by GetString311 through GetString314, compared ordinally
        /// without regard to case. Values that are equal under that comparer collapse into one
        /// entry, so the set holds between one and four entries.
        /// </summary>
        public static readonly HashSet<string> LolBinNamesTertiary = new(StringComparer.OrdinalIgnoreCase)
        {
            StringDecoder.GetString311(), StringDecoder.GetString312(), StringDecoder.GetString313(), StringDecoder.GetString314()
        };
    }
}
