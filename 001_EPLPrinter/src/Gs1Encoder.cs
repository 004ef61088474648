/*
 * Builds a linear bar symbol from GS1 Application Identifier data, optionally stacked with a
 * second component, and checks each AI element against its format rules. Encode splits the content
 * on '|' and validates the first part, by ParseAiElements when enabled or by a character check
 * otherwise, then calls BuildSymbol. BuildSymbol expands parenthesized AIs with ExpandAiSyntax and
 * turns the text into code values with EncodeAuto or EncodeExplicit. It then appends a weighted
 * mod-103 check value and emits one pattern per value. When EncodingMode is above zero, the text
 * after '|' is drawn by one of three component encoders, moving to the next mode when one throws,
 * and both layers are merged into one render list with separator rectangles. The static
 * constructor fills the AI length, pattern and three-character code tables once, and every
 * instance shares them.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Extends EncoderBase, which holds the content, label, properties, unit width, wide ratio and
/// render context; this class adds code-value building, layout of the component and per-AI checks.
/// EncodingMode must be set by the caller before Encode: Encode can only lower it to 0, and
/// BuildSymbol can only move it from 1 to 2 or from 2 to 3 when a component encoder throws.
/// </summary>
internal class Gs1Encoder : EncoderBase
{
    /// <summary>
    /// Pattern for each code value. BuildSymbol indexes it directly with every code char, the check
    /// value included, so each value the encoders can emit needs an entry here.
    /// </summary>
    private static string[] patterns;
    /// <summary>
    /// Label text built from the primary content, set only when GetAutoLabel is true; it stays null
    /// otherwise.
    /// </summary>
    protected string EncodedData;
    /// <summary>
    /// Keyed by the AI as a boxed int, so "01" and "1" share key 1. Each value is the full element
    /// length with the AI digits included: AI 01 maps to 16, that is 2 AI digits plus 14 data
    /// digits. A value of -1 marks variable length, and a missing key means the AI is unknown.
    /// </summary>
    private static Hashtable aiLengths;
    /// <summary>
    /// Tag passed with every code-value pattern in BuildSymbol; the closing pattern is added with a
    /// tag of its own.
    /// </summary>
    private static string patternTag;
    /// <summary>
    /// Number of code values plus two, set only when EncodingMode &gt; 0. BuildSymbol then uses it
    /// to decide whether a component is built (9 or more), to compute the horizontal offset of the
    /// component, and as the QrCodeBuilder version.
    /// </summary>
    internal int SymbolLength;
    /// <summary>
    /// 0 means linear only. 1, 2 and 3 choose the component encoder; 1 moves to 2 and 2 moves to 3
    /// when that encoder throws, while 3 has no fallback.
    /// </summary>
    internal short EncodingMode;
    /// <summary>
    /// Searched by ExpandAiSyntax for an AI wrapped in its opening and closing tokens. An AI found
    /// here gets a separator after it like a variable-length element, and its length is not checked
    /// against aiLengths.
    /// </summary>
    internal static string ignoredTokens;
    /// <summary>
    /// Picks the validation in IsValidEncoding: true parses and checks every AI element, false only
    /// checks the characters.
    /// </summary>
    private bool enabled;
    /// <summary>
    /// Three-character codes accepted as the prefix of values checked by ValidateCountryPrefix and
    /// ValidatePrefixedNumber; matched by exact string equality.
    /// </summary>
    private static string[] currencyCodes;
    /// <summary>
    /// Three-character codes accepted by ValidateShortPrefixed, ValidateThreeDigits,
    /// ValidatePrefixedRange and ValidateShortTail; each search stops at the first equal entry.
    /// </summary>
    private static string[] countryCodes;

    /// <summary>
    /// Text after the first '|' of the content, encoded by the component encoder; empty when the
    /// content has no '|'.
    /// </summary>
    private string secondaryData = string.Empty;

    /// <summary>
    /// Runs once before the type is first used, so ExpandAiSyntax, FormatAiString, BuildSymbol and
    /// the validators can all read the shared tables without further setup.
    /// </summary>
    static Gs1Encoder()
    {
        aiLengths = new Hashtable();
        patternTag = StringTable.bad(1869669758);
        ignoredTokens = StringTable.bad(1869653575);

        currencyCodes = new string[] { StringTable.bad(1869652170), StringTable.bad(1869665889), StringTable.bad(1869652156), StringTable.bad(1869652150), StringTable.bad(1869652136), StringTable.bad(1869665889), StringTable.bad(1869652130), StringTable.bad(1869652116), StringTable.bad(1869652116), StringTable.bad(1869652110), StringTable.bad(1869652096), StringTable.bad(1869652090), StringTable.bad(1869652076), StringTable.bad(1869665889), StringTable.bad(1869652070), StringTable.bad(1869652056), StringTable.bad(1869652050), StringTable.bad(1869652036), StringTable.bad(1869652030), StringTable.bad(1869652016), StringTable.bad(1869665889), StringTable.bad(1869652010), StringTable.bad(1869651996), StringTable.bad(1869651990), StringTable.bad(1869651976), StringTable.bad(1869651970), StringTable.bad(1869652980), StringTable.bad(1869652974), StringTable.bad(1869652136), StringTable.bad(1869665883), StringTable.bad(1869652960), StringTable.bad(1869652954), StringTable.bad(1869652940), StringTable.bad(1869652136), StringTable.bad(1869652934), StringTable.bad(1869652920), StringTable.bad(1869651996), StringTable.bad(1869652914), StringTable.bad(1869652900), StringTable.bad(1869652894), StringTable.bad(1869652880), StringTable.bad(1869652874), StringTable.bad(1869652860), StringTable.bad(1869652880), StringTable.bad(1869652880), StringTable.bad(1869652854), StringTable.bad(1869652840), StringTable.bad(1869652834), StringTable.bad(1869652076), StringTable.bad(1869652076), StringTable.bad(1869652820), StringTable.bad(1869652814), StringTable.bad(1869652800), StringTable.bad(1869652794), StringTable.bad(1869652880), StringTable.bad(1869652780), StringTable.bad(1869652774), StringTable.bad(1869651996), StringTable.bad(1869652760), StringTable.bad(1869652754), StringTable.bad(1869652740), StringTable.bad(1869652734), StringTable.bad(1869665889), StringTable.bad(1869652720), StringTable.bad(1869652714), StringTable.bad(1869652700), StringTable.bad(1869652116), StringTable.bad(1869652694), StringTable.bad(1869652136), StringTable.bad(1869652680), StringTable.bad(1869652674), StringTable.bad(1869652136), StringTable.bad(1869652880), StringTable.bad(1869652660), StringTable.bad(1869665889), StringTable.bad(1869652654), StringTable.bad(1869665889), StringTable.bad(1869652640), StringTable.bad(1869652714), StringTable.bad(1869652634), StringTable.bad(1869665889), StringTable.bad(1869665889), StringTable.bad(1869665889), StringTable.bad(1869652620), StringTable.bad(1869665889), StringTable.bad(1869652880), StringTable.bad(1869652614), StringTable.bad(1869652600), StringTable.bad(1869665889), StringTable.bad(1869652594), StringTable.bad(1869652580), StringTable.bad(1869665889), StringTable.bad(1869652714), StringTable.bad(1869652116), StringTable.bad(1869665889), StringTable.bad(1869652136), StringTable.bad(1869652574), StringTable.bad(1869652560), StringTable.bad(1869652554), StringTable.bad(1869651996), StringTable.bad(1869652540), StringTable.bad(1869652534), StringTable.bad(1869652136), StringTable.bad(1869652076), StringTable.bad(1869665889), StringTable.bad(1869652520), StringTable.bad(1869652514), StringTable.bad(1869652500), StringTable.bad(1869652494), StringTable.bad(1869651976), StringTable.bad(1869652480), StringTable.bad(1869655546), StringTable.bad(1869655532), StringTable.bad(1869655526), StringTable.bad(1869665889), StringTable.bad(1869652560), StringTable.bad(1869655512), StringTable.bad(1869665889), StringTable.bad(1869655506), StringTable.bad(1869655492), StringTable.bad(1869652560), StringTable.bad(1869655486), StringTable.bad(1869655472), StringTable.bad(1869655466), StringTable.bad(1869652076), StringTable.bad(1869655452), StringTable.bad(1869655446), StringTable.bad(1869655432), StringTable.bad(1869655426), StringTable.bad(1869655412), StringTable.bad(1869665889), StringTable.bad(1869655406), StringTable.bad(1869655392), StringTable.bad(1869655386), StringTable.bad(1869655372), StringTable.bad(1869655366), StringTable.bad(1869655352), StringTable.bad(1869665889), StringTable.bad(1869665889), StringTable.bad(1869655346), StringTable.bad(1869655332), StringTable.bad(1869655326), StringTable.bad(1869655312), StringTable.bad(1869655306), StringTable.bad(1869655292), StringTable.bad(1869651996), StringTable.bad(1869665889), StringTable.bad(1869652136), StringTable.bad(1869665889), StringTable.bad(1869655286), StringTable.bad(1869655272), StringTable.bad(1869665889), StringTable.bad(1869655266), StringTable.bad(1869655252), StringTable.bad(1869655246), StringTable.bad(1869652136), StringTable.bad(1869655232), StringTable.bad(1869665889), StringTable.bad(1869655226), StringTable.bad(1869665889), StringTable.bad(1869652116), StringTable.bad(1869655212), StringTable.bad(1869655206), StringTable.bad(1869655192), StringTable.bad(1869655186), StringTable.bad(1869655386), StringTable.bad(1869652076), StringTable.bad(1869655172), StringTable.bad(1869665889), StringTable.bad(1869652620), StringTable.bad(1869652780), StringTable.bad(1869655166), StringTable.bad(1869651996), StringTable.bad(1869655152), StringTable.bad(1869652780), StringTable.bad(1869652076), StringTable.bad(1869652136), StringTable.bad(1869652954), StringTable.bad(1869655146), StringTable.bad(1869655132), StringTable.bad(1869652136), StringTable.bad(1869655126), StringTable.bad(1869652136), StringTable.bad(1869655112), StringTable.bad(1869655106), StringTable.bad(1869655092), StringTable.bad(1869655086), StringTable.bad(1869652780), StringTable.bad(1869655072), StringTable.bad(1869665889), StringTable.bad(1869652136), StringTable.bad(1869655066), StringTable.bad(1869665889), StringTable.bad(1869655052), StringTable.bad(1869655046), StringTable.bad(1869656056), StringTable.bad(1869665889), StringTable.bad(1869656050), StringTable.bad(1869652116), StringTable.bad(1869652116), StringTable.bad(1869665889), StringTable.bad(1869665889), StringTable.bad(1869652116), StringTable.bad(1869656036), StringTable.bad(1869665889), StringTable.bad(1869656030), StringTable.bad(1869656016), StringTable.bad(1869651996), StringTable.bad(1869656010), StringTable.bad(1869655996), StringTable.bad(1869655990), StringTable.bad(1869655976), StringTable.bad(1869652734), StringTable.bad(1869655970), StringTable.bad(1869665889), StringTable.bad(1869665889), StringTable.bad(1869655956), StringTable.bad(1869655950), StringTable.bad(1869655386), StringTable.bad(1869655936), StringTable.bad(1869665889), StringTable.bad(1869655930), StringTable.bad(1869655916), StringTable.bad(1869655910), StringTable.bad(1869652954), StringTable.bad(1869655896), StringTable.bad(1869655890), StringTable.bad(1869655352), StringTable.bad(1869655876), StringTable.bad(1869655870), StringTable.bad(1869655856), StringTable.bad(1869655850), StringTable.bad(1869655836), StringTable.bad(1869655830), StringTable.bad(1869655816), StringTable.bad(1869652136), StringTable.bad(1869651996), StringTable.bad(1869652780), StringTable.bad(1869655810), StringTable.bad(1869655796), StringTable.bad(1869655790), StringTable.bad(1869655776), StringTable.bad(1869655770), StringTable.bad(1869652136), StringTable.bad(1869652076), StringTable.bad(1869655756), StringTable.bad(1869655750), StringTable.bad(1869655736), StringTable.bad(1869652560), StringTable.bad(1869652136), StringTable.bad(1869652136), StringTable.bad(1869655730), StringTable.bad(1869655716), StringTable.bad(1869655710), StringTable.bad(1869655696), StringTable.bad(1869655690), StringTable.bad(1869655676), StringTable.bad(1869655670), StringTable.bad(1869652136), StringTable.bad(1869652136), StringTable.bad(1869652620), StringTable.bad(1869655212), StringTable.bad(1869655656), StringTable.bad(1869655650), StringTable.bad(1869655636), StringTable.bad(1869655630), StringTable.bad(1869655616), StringTable.bad(1869655610), StringTable.bad(1869655596), StringTable.bad(1869655590), StringTable.bad(1869655576), StringTable.bad(1869655570), StringTable.bad(1869655556), StringTable.bad(1869654526), StringTable.bad(1869654512) };

        countryCodes = new string[] { StringTable.bad(1869654506), StringTable.bad(1869652156), StringTable.bad(1869652150), StringTable.bad(1869654492), StringTable.bad(1869654486), StringTable.bad(1869654472), StringTable.bad(1869654466), StringTable.bad(1869654452), StringTable.bad(1869654446), StringTable.bad(1869652110), StringTable.bad(1869652096), StringTable.bad(1869652090), StringTable.bad(1869652076), StringTable.bad(1869654432), StringTable.bad(1869654426), StringTable.bad(1869652056), StringTable.bad(1869652050), StringTable.bad(1869652036), StringTable.bad(1869652030), StringTable.bad(1869674517), StringTable.bad(1869654412), StringTable.bad(1869652010), StringTable.bad(1869654406), StringTable.bad(1869651990), StringTable.bad(1869651970), StringTable.bad(1869652980), StringTable.bad(1869654392), StringTable.bad(1869654386), StringTable.bad(1869652960), StringTable.bad(1869654372), StringTable.bad(1869654366), StringTable.bad(1869654352), StringTable.bad(1869652934), StringTable.bad(1869654346), StringTable.bad(1869654332), StringTable.bad(1869652914), StringTable.bad(1869652894), StringTable.bad(1869654326), StringTable.bad(1869652874), StringTable.bad(1869652900), StringTable.bad(1869652860), StringTable.bad(1869654312), StringTable.bad(1869654306), StringTable.bad(1869652854), StringTable.bad(1869652834), StringTable.bad(1869654292), StringTable.bad(1869654286), StringTable.bad(1869652820), StringTable.bad(1869652800), StringTable.bad(1869654272), StringTable.bad(1869654266), StringTable.bad(1869654252), StringTable.bad(1869652774), StringTable.bad(1869652760), StringTable.bad(1869652754), StringTable.bad(1869654246), StringTable.bad(1869654232), StringTable.bad(1869652720), StringTable.bad(1869654226), StringTable.bad(1869652714), StringTable.bad(1869652700), StringTable.bad(1869654212), StringTable.bad(1869652694), StringTable.bad(1869654206), StringTable.bad(1869652680), StringTable.bad(1869652674), StringTable.bad(1869654192), StringTable.bad(1869652660), StringTable.bad(1869654186), StringTable.bad(1869654172), StringTable.bad(1869652640), StringTable.bad(1869654166), StringTable.bad(1869652634), StringTable.bad(1869654152), StringTable.bad(1869654146), StringTable.bad(1869654132), StringTable.bad(1869654126), StringTable.bad(1869654112), StringTable.bad(1869654106), StringTable.bad(1869652614), StringTable.bad(1869654092), StringTable.bad(1869654086), StringTable.bad(1869654072), StringTable.bad(1869652580), StringTable.bad(1869654066), StringTable.bad(1869654052), StringTable.bad(1869654046), StringTable.bad(1869654032), StringTable.bad(1869654026), StringTable.bad(1869652574), StringTable.bad(1869655036), StringTable.bad(1869652554), StringTable.bad(1869655030), StringTable.bad(1869652540), StringTable.bad(1869652534), StringTable.bad(1869655016), StringTable.bad(1869655010), StringTable.bad(1869652520), StringTable.bad(1869652514), StringTable.bad(1869652500), StringTable.bad(1869652494), StringTable.bad(1869651976), StringTable.bad(1869652480), StringTable.bad(1869655532), StringTable.bad(1869655526), StringTable.bad(1869654996), StringTable.bad(1869654990), StringTable.bad(1869655512), StringTable.bad(1869654976), StringTable.bad(1869655506), StringTable.bad(1869655492), StringTable.bad(1869654970), StringTable.bad(1869655486), StringTable.bad(1869655472), StringTable.bad(1869655466), StringTable.bad(1869654956), StringTable.bad(1869655452), StringTable.bad(1869655446), StringTable.bad(1869655432), StringTable.bad(1869655426), StringTable.bad(1869655412), StringTable.bad(1869654950), StringTable.bad(1869655406), StringTable.bad(1869655392), StringTable.bad(1869655372), StringTable.bad(1869655366), StringTable.bad(1869654936), StringTable.bad(1869654930), StringTable.bad(1869654916), StringTable.bad(1869655346), StringTable.bad(1869655332), StringTable.bad(1869654910), StringTable.bad(1869655312), StringTable.bad(1869655306), StringTable.bad(1869655292), StringTable.bad(1869654896), StringTable.bad(1869654890), StringTable.bad(1869654876), StringTable.bad(1869654870), StringTable.bad(1869655286), StringTable.bad(1869655272), StringTable.bad(1869654856), StringTable.bad(1869655252), StringTable.bad(1869654850), StringTable.bad(1869655232), StringTable.bad(1869654836), StringTable.bad(1869655226), StringTable.bad(1869654830), StringTable.bad(1869654816), StringTable.bad(1869655212), StringTable.bad(1869654810), StringTable.bad(1869655192), StringTable.bad(1869655186), StringTable.bad(1869654796), StringTable.bad(1869655172), StringTable.bad(1869654790), StringTable.bad(1869654776), StringTable.bad(1869652780), StringTable.bad(1869655166), StringTable.bad(1869654770), StringTable.bad(1869655152), StringTable.bad(1869654756), StringTable.bad(1869654750), StringTable.bad(1869654736), StringTable.bad(1869652954), StringTable.bad(1869655146), StringTable.bad(1869655132), StringTable.bad(1869654730), StringTable.bad(1869654716), StringTable.bad(1869654710), StringTable.bad(1869655112), StringTable.bad(1869655106), StringTable.bad(1869655092), StringTable.bad(1869655086), StringTable.bad(1869654696), StringTable.bad(1869654690), StringTable.bad(1869654676), StringTable.bad(1869654670), StringTable.bad(1869655066), StringTable.bad(1869654656), StringTable.bad(1869655046), StringTable.bad(1869656056), StringTable.bad(1869654650), StringTable.bad(1869654636), StringTable.bad(1869656050), StringTable.bad(1869654630), StringTable.bad(1869654616), StringTable.bad(1869654610), StringTable.bad(1869654596), StringTable.bad(1869654590), StringTable.bad(1869656036), StringTable.bad(1869654576), StringTable.bad(1869656030), StringTable.bad(1869656016), StringTable.bad(1869654570), StringTable.bad(1869654556), StringTable.bad(1869655996), StringTable.bad(1869655990), StringTable.bad(1869655976), StringTable.bad(1869654550), StringTable.bad(1869654536), StringTable.bad(1869654530), StringTable.bad(1869655956), StringTable.bad(1869655950), StringTable.bad(1869655386), StringTable.bad(1869657588), StringTable.bad(1869655936), StringTable.bad(1869657582), StringTable.bad(1869655930), StringTable.bad(1869657568), StringTable.bad(1869657562), StringTable.bad(1869657548), StringTable.bad(1869655896), StringTable.bad(1869655890), StringTable.bad(1869655352), StringTable.bad(1869655856), StringTable.bad(1869657542), StringTable.bad(1869657528), StringTable.bad(1869655830), StringTable.bad(1869655816), StringTable.bad(1869657522), StringTable.bad(1869657508), StringTable.bad(1869657502), StringTable.bad(1869655810), StringTable.bad(1869655796), StringTable.bad(1869655790), StringTable.bad(1869657488), StringTable.bad(1869657482), StringTable.bad(1869657468), StringTable.bad(1869657462), StringTable.bad(1869655756), StringTable.bad(1869657448), StringTable.bad(1869655736), StringTable.bad(1869652560), StringTable.bad(1869652136), StringTable.bad(1869657442), StringTable.bad(1869655716), StringTable.bad(1869655696), StringTable.bad(1869655690), StringTable.bad(1869657428), StringTable.bad(1869655670), StringTable.bad(1869657422), StringTable.bad(1869657408), StringTable.bad(1869657402), StringTable.bad(1869657388), StringTable.bad(1869657382), StringTable.bad(1869657368), StringTable.bad(1869657362), StringTable.bad(1869657348) };

        // Element lengths per Application Identifier; -1 marks a variable length
        aiLengths[0] = 20;
        aiLengths[1] = 16;
        aiLengths[2] = 16;
        aiLengths[10] = -1;
        aiLengths[11] = 8;
        aiLengths[12] = 8;
        aiLengths[13] = 8;
        aiLengths[15] = 8;
        aiLengths[16] = 8;
        aiLengths[17] = 8;
        aiLengths[20] = 4;
        aiLengths[21] = -1;
        aiLengths[22] = -1;
        aiLengths[23] = -1;
        aiLengths[240] = -1;
        aiLengths[241] = -1;
        aiLengths[242] = -1;
        aiLengths[243] = -1;
        aiLengths[250] = -1;
        aiLengths[251] = -1;
        aiLengths[252] = -1;
        aiLengths[253] = -1;
        aiLengths[254] = -1;
        aiLengths[255] = -1;
        aiLengths[30] = -1;
        // AIs 3100 through 3699: four AI digits plus six data digits give a fixed total of 10.
        for (int ai = 3100; ai < 3700; ai++)
            aiLengths[ai] = 10;
        aiLengths[37] = -1;
        // AIs 3900 through 3939 are variable length, while 3940 and 3941 just below are fixed at
        // 8.
        for (int ai = 3900; ai < 3940; ai++)
            aiLengths[ai] = -1;
        aiLengths[3940] = 8;
        aiLengths[3941] = 8;
        aiLengths[400] = -1;
        aiLengths[401] = -1;
        aiLengths[402] = 20;
        aiLengths[403] = -1;
        // AIs 410 through 416 inclusive: three AI digits plus 13 data digits give 16.
        for (int ai = 410; ai <= 416; ai++)
            aiLengths[ai] = 16;
        aiLengths[420] = -1;
        aiLengths[421] = -1;
        aiLengths[422] = 6;
        aiLengths[423] = -1;
        aiLengths[424] = 6;
        aiLengths[425] = 6;
        aiLengths[426] = 6;
        aiLengths[427] = -1;
        aiLengths[7001] = 17;
        aiLengths[7002] = -1;
        aiLengths[7003] = 14;
        aiLengths[7004] = -1;
        aiLengths[7005] = -1;
        aiLengths[7006] = 10;
        aiLengths[7007] = -1;
        aiLengths[7008] = -1;
        aiLengths[7009] = -1;
        aiLengths[7010] = -1;
        for (int ai = 7020; ai <= 7023; ai++)
            aiLengths[ai] = -1;
        for (int ai = 7030; ai < 7040; ai++)
            aiLengths[ai] = -1;
        aiLengths[710] = -1;
        aiLengths[711] = -1;
        aiLengths[712] = -1;
        aiLengths[713] = -1;
        aiLengths[714] = -1;
        aiLengths[8001] = 18;
        aiLengths[8002] = -1;
        aiLengths[8003] = -1;
        aiLengths[8004] = -1;
        aiLengths[8005] = 10;
        aiLengths[8006] = 22;
        aiLengths[8007] = -1;
        aiLengths[8008] = -1;
        aiLengths[8010] = -1;
        aiLengths[8011] = -1;
        aiLengths[8012] = -1;
        aiLengths[8017] = -1;
        aiLengths[8018] = 22;
        aiLengths[8019] = -1;
        aiLengths[8020] = -1;
        aiLengths[8100] = 10;
        aiLengths[8101] = 14;
        aiLengths[8102] = 6;
        aiLengths[8110] = -1;
        aiLengths[8111] = 8;
        aiLengths[8112] = -1;
        aiLengths[8113] = -1;
        aiLengths[8200] = -1;
        // AIs 90 through 99 are variable length. FormatAiString tries two-digit keys before three-
        // and four-digit ones, so a two-digit key here wins over any longer AI that starts with
        // the same two digits.
        for (int ai = 90; ai < 100; ai++)
            aiLengths[ai] = -1;

        // Resolved once; the array index equals the code value looked up in BuildSymbol.
        patterns = new string[] { StringTable.bad(1869670372), StringTable.bad(1869670361), StringTable.bad(1869670350), StringTable.bad(1869670339), StringTable.bad(1869670320), StringTable.bad(1869670309), StringTable.bad(1869670298), StringTable.bad(1869670287), StringTable.bad(1869670268), StringTable.bad(1869670257), StringTable.bad(1869670246), StringTable.bad(1869670235), StringTable.bad(1869670216), StringTable.bad(1869670205), StringTable.bad(1869670194), StringTable.bad(1869670183), StringTable.bad(1869670164), StringTable.bad(1869670153), StringTable.bad(1869670142), StringTable.bad(1869670131), StringTable.bad(1869670112), StringTable.bad(1869670101), StringTable.bad(1869670090), StringTable.bad(1869670079), StringTable.bad(1869670060), StringTable.bad(1869670049), StringTable.bad(1869670038), StringTable.bad(1869670027), StringTable.bad(1869670008), StringTable.bad(1869669997), StringTable.bad(1869669986), StringTable.bad(1869669975), StringTable.bad(1869669956), StringTable.bad(1869669945), StringTable.bad(1869669934), StringTable.bad(1869669923), StringTable.bad(1869669904), StringTable.bad(1869669893), StringTable.bad(1869668858), StringTable.bad(1869668847), StringTable.bad(1869668828), StringTable.bad(1869668817), StringTable.bad(1869668806), StringTable.bad(1869668795), StringTable.bad(1869668776), StringTable.bad(1869668765), StringTable.bad(1869668754), StringTable.bad(1869668743), StringTable.bad(1869668724), StringTable.bad(1869668713), StringTable.bad(1869668702), StringTable.bad(1869668691), StringTable.bad(1869668672), StringTable.bad(1869668661), StringTable.bad(1869668650), StringTable.bad(1869668639), StringTable.bad(1869668620), StringTable.bad(1869668609), StringTable.bad(1869668598), StringTable.bad(1869668587), StringTable.bad(1869668568), StringTable.bad(1869668557), StringTable.bad(1869668546), StringTable.bad(1869668535), StringTable.bad(1869668516), StringTable.bad(1869668505), StringTable.bad(1869668494), StringTable.bad(1869668483), StringTable.bad(1869668464), StringTable.bad(1869668453), StringTable.bad(1869668442), StringTable.bad(1869668431), StringTable.bad(1869668412), StringTable.bad(1869668401), StringTable.bad(1869668390), StringTable.bad(1869668379), StringTable.bad(1869668360), StringTable.bad(1869669373), StringTable.bad(1869669362), StringTable.bad(1869669351), StringTable.bad(1869669332), StringTable.bad(1869669321), StringTable.bad(1869669310), StringTable.bad(1869669299), StringTable.bad(1869669280), StringTable.bad(1869669269), StringTable.bad(1869669258), StringTable.bad(1869669247), StringTable.bad(1869669228), StringTable.bad(1869669217), StringTable.bad(1869669206), StringTable.bad(1869669195), StringTable.bad(1869669176), StringTable.bad(1869669165), StringTable.bad(1869669154), StringTable.bad(1869669143), StringTable.bad(1869669124), StringTable.bad(1869669113), StringTable.bad(1869669102), StringTable.bad(1869669091), StringTable.bad(1869669072), StringTable.bad(1869669061), StringTable.bad(1869669050), StringTable.bad(1869669039), StringTable.bad(1869669020), StringTable.bad(1869669009) };
    }

    public Gs1Encoder()
    {
    }

    public bool IsEnabled()
    {
        return enabled;
    }

    public void SetEnabled(bool value)
    {
        enabled = value;
    }

    /// <summary>
    /// Order matters: the content is split and replaced first, so base.Encode and BuildSymbol only
    /// see the primary part, and BuildSymbol reads secondaryData and the final EncodingMode.
    /// </summary>
    internal override void Encode()
    {
        // Null or empty content throws 10000 before any split happens.
        if (GetContent() == null || GetContent().Length == 0)
            throw new PrinterException(10000);

        // Only the first two parts are used; any third or later part after another '|' is dropped.
        string[] parts = GetContent().Split(new char[] { '|' });
        // Replaces the content, so every later GetContent call, including those in BuildSymbol,
        // returns only the primary part.
        base.SetContent(parts[0]);
        secondaryData = parts.Length > 1 ? parts[1] : string.Empty;

        // Failure here throws 11000; when enabled is true IsValidEncoding throws its own
        // PrinterException before this point.
        if (!IsValidEncoding(GetContent()))
            throw new PrinterException(11000);

        if (secondaryData.Length > 0)
        {
            // With enabled true, IsValidEncoding returns true or throws, so a bad second part
            // raises an exception rather than setting mode 0; the fallback to 0 only happens in
            // the character-check path.
            if (!IsValidEncoding(secondaryData))
                EncodingMode = 0;
        }
        else
        {
            // No second part means no component, whatever mode the caller set.
            EncodingMode = 0;
        }

        base.Encode();
        BuildSymbol();
    }

    /// <summary>
    /// When enabled, every element is parsed and checked, and the result is true or an exception.
    /// When disabled, only AllCharactersValid decides, and it returns false for empty text.
    /// </summary>
    public virtual bool IsValidEncoding(string data)
    {
        if (IsEnabled())
        {
            ParseAiElements(data);
            return true;
        }
        return AllCharactersValid(data);
    }

    /// <summary>
    /// Builds code values from the primary content, adds the trailing string and check value, emits
    /// the patterns and the label. When EncodingMode &gt; 0 and SymbolLength is at least 9, it also
    /// builds the component from secondaryData and stacks it above the linear part.
    /// </summary>
    protected virtual void BuildSymbol()
    {
        string value = GetContent();
        string codes;
        // A first char of 210, 211 or 212 means the caller chose the code sets explicitly; any
        // other first char lets EncodeAuto choose. ExpandAiSyntax keeps a leading 210–212 char
        // because it only rewrites text that starts with its opening token.
        if (value[0] == 210 || value[0] == 211 || value[0] == 212)
            codes = EncodeExplicit(ExpandAiSyntax(value));
        else
            codes = EncodeAuto(ExpandAiSyntax(value));

        // Only when a component is wanted. The last start or switch value in codes gives the set
        // active at the end, and that set together with the mode picks one of three trailing
        // strings; mode 3 uses a different choice from modes 1 and 2.
        if (EncodingMode > 0)
        {
            char lastCodeSet = ' ';
            // Scans backwards and stops at the first char equal to 'c' through 'e' or 'g' through
            // 'i' (99–101, 103–105), whatever step produced it. If none is found, lastCodeSet
            // stays ' ' and nothing is appended.
            for (int i = codes.Length - 1; i >= 0; i--)
            {
                char c = codes[i];
                if (c == 'g' || c == 'h' || c == 'i' || c == 'c' || c == 'd' || c == 'e')
                {
                    lastCodeSet = c;
                    break;
                }
            }

            if (lastCodeSet == 'g' || lastCodeSet == 'e')
                codes += EncodingMode == 3 ? StringTable.bad(1869657342) : StringTable.bad(1869657334);
            else if (lastCodeSet == 'h' || lastCodeSet == 'd')
                codes += EncodingMode == 3 ? StringTable.bad(1869657326) : StringTable.bad(1869657342);
            else if (lastCodeSet == 'i' || lastCodeSet == 'c')
                codes += EncodingMode == 3 ? StringTable.bad(1869657334) : StringTable.bad(1869657326);

            // Counts the check value and the closing pattern added below. For example, 23 code
            // values give 25, and later (25 - 9) / 2 = 8 columns are used for the offset.
            SymbolLength = codes.Length + 2;
        }

        // Weighted sum: the first value has weight 1 and the value at index i has weight i, then
        // the sum is reduced mod 103. For example, codes 105, 102, 12 give 105 + 102 + 2 * 12 =
        // 231, and 231 % 103 = 25, which is appended as char 25.
        int checksum = codes[0];
        for (int i = 1; i < codes.Length; i++)
            checksum += i * codes[i];
        checksum %= 103;
        codes += ((char)checksum).ToString();

        // Each code char, check value included, indexes patterns directly, so every value must
        // stay below patterns.Length.
        for (int i = 0; i < codes.Length; i++)
            AddPattern(patterns[codes[i]], patternTag);
        // The closing pattern is added after the checksum and is not part of it.
        AddPattern(StringTable.bad(1869668998), StringTable.bad(1869669675));

        // value is the primary content as stored, before ExpandAiSyntax.
        if (GetAutoLabel())
        {
            // When the pattern matches, separators are dropped and each 202–205 marker becomes a
            // parenthesized AI. Otherwise FormatAiString splits the plain AI text.
            if (Regex.IsMatch(value, StringTable.bad(1869660564)))
                EncodedData = FormatParenthesized(value.Replace('È'.ToString(), string.Empty));
            else
                EncodedData = FormatAiString(value);
            SetLabel(EncodedData);
        }

        // A symbol that counts fewer than 9 values stays linear even with EncodingMode above zero,
        // and GetGS1CompliantFormat still reports true.
        if (EncodingMode > 0 && SymbolLength >= 9)
        {
            EncoderBase component = null;

            // Mode 1 tries PatternGenerator with channels set to 4. Any exception switches to mode
            // 2, whose block follows in the same call.
            if (EncodingMode == 1)
            {
                try
                {
                    PatternGenerator generator = new PatternGenerator();
                    component = generator;
                    generator.channels = 4;
                    component.SetContent(secondaryData);
                    component.SetUnitWidth(GetUnitWidth());
                    component.SetWideRatio(GetWideRatio());
                    component.Encode();
                    // Properties produced by the component are copied into this encoder's own
                    // properties under the same keys.
                    if (component.GetProperties().Count > 0)
                    {
                        foreach (object key in component.GetProperties().Keys)
                            GetProperties().Add(key, component.GetProperties()[key]);
                    }
                }
                catch
                {
                    EncodingMode = 2;
                }
            }

            // Mode 2 tries SecondaryEncoder with mode set to 4, and moves to mode 3 on any
            // exception.
            if (EncodingMode == 2)
            {
                try
                {
                    SecondaryEncoder secondary = new SecondaryEncoder();
                    component = secondary;
                    secondary.mode = 4;
                    component.SetContent(secondaryData);
                    component.SetUnitWidth(GetUnitWidth());
                    component.SetWideRatio(GetWideRatio());
                    component.Encode();
                    if (component.GetProperties().Count > 0)
                    {
                        foreach (object key in component.GetProperties().Keys)
                            GetProperties().Add(key, component.GetProperties()[key]);
                    }
                }
                catch
                {
                    EncodingMode = 3;
                }
            }

            // Mode 3 has no catch, so a QrCodeBuilder failure leaves BuildSymbol with that
            // exception. Its Version is SymbolLength.
            if (EncodingMode == 3)
            {
                QrCodeBuilder builder = new QrCodeBuilder();
                component = builder;
                builder.Version = SymbolLength;
                component.SetContent(secondaryData);
                component.SetUnitWidth(GetUnitWidth());
                component.SetWideRatio(GetWideRatio());
                component.Encode();
                if (component.GetProperties().Count > 0)
                {
                    foreach (object key in component.GetProperties().Keys)
                        GetProperties().Add(key, component.GetProperties()[key]);
                }
            }

            // Stacking only happens when the component produced items. The linear items are moved
            // into linear and this encoder's list is cleared, so they can be added back after the
            // component and separators.
            if (component.GetRenderContext().GetItems().Count > 0)
            {
                BoundsCollector linear = new BoundsCollector();
                linear.GetItems().AddRange(GetRenderContext().GetItems());
                GetRenderContext().GetItems().Clear();

                Complex componentBounds = component.GetRenderContext().GetCombinedBounds();
                // Default used by mode 3: the component stays in place, and the linear part and
                // separators move right by 7 unit widths.
                double offsetX = 7d * GetUnitWidth();
                if (EncodingMode < 3)
                {
                    // Modes 1 and 2 align the component from the linear bounds. With SymbolLength
                    // 25, columns is 8, so offsetX is the real part of the linear bounds minus (8
                    // * 11 + 3) = 91 unit widths, minus the real part of the component bounds.
                    int columns = (SymbolLength - 9) / 2;
                    offsetX = linear.GetCombinedBounds().GetReal() - columns * GetUnitWidth() * 11d - 3d * GetUnitWidth() - componentBounds.GetReal();
                }
                // The imaginary part of the component bounds sets the row of the separator
                // rectangles; the linear rectangles go one unit width lower.
                double offsetY = componentBounds.GetImaginary();

                // In modes 1 and 2 the component moves by offsetX; in mode 3 it is the linear part
                // that moves, in the loop further down.
                if (EncodingMode != 3)
                {
                    for (int i = 0; i < component.GetRenderContext().GetItems().Count; i++)
                    {
                        ModuleRect rect = component.GetRenderContext().GetItems()[i];
                        rect.SetX(rect.GetX() + offsetX);
                        component.GetRenderContext().GetItems()[i] = rect;
                    }
                }
                // Component items are added first, so the separators and linear items follow them
                // in the render list.
                GetRenderContext().GetItems().AddRange(component.GetRenderContext().GetItems());

                // Adds one rectangle per gap, from the right edge of a linear item to the left
                // edge of the next, at row offsetY with GetUnitWidth as its fourth argument. n
                // linear items give n - 1 rectangles. The x shift is offsetX only in mode 3,
                // matching the shifted linear part.
                double separatorX = EncodingMode == 3 ? offsetX : 0d;
                for (int i = 0; i < linear.GetItems().Count - 1; i++)
                {
                    ModuleRect current = linear.GetItems()[i];
                    ModuleRect next = linear.GetItems()[i + 1];
                    GetRenderContext().GetItems().Add(new ModuleRect(separatorX + current.GetX() + current.GetWidth(), offsetY, next.GetX() - (current.GetX() + current.GetWidth()), GetUnitWidth(), true));
                }

                // The linear row starts one unit width below the separator row.
                offsetY += GetUnitWidth();
                for (int i = 0; i < linear.GetItems().Count; i++)
                {
                    ModuleRect rect = linear.GetItems()[i];
                    if (EncodingMode == 3)
                        rect.SetX(rect.GetX() + offsetX);
                    rect.SetY(rect.GetY() + offsetY);
                    linear.GetItems()[i] = rect;
                }
                // The linear items are added last, after their y and, in mode 3, x positions have
                // been shifted.
                GetRenderContext().GetItems().AddRange(linear.GetItems());
            }
        }
    }

    /// <summary>
    /// Turns text that starts with the opening token into plain AI form: each AI and its data are
    /// concatenated, and a 200 separator follows a variable-length or listed element when another
    /// element comes after it. A fixed-length element must match aiLengths exactly, counting the AI
    /// digits. An unknown AI, an AI shorter than two chars, a missing ')' or a wrong length throws
    /// 11000. Other text passes through unchanged. In both cases the 202–205 markers are removed at
    /// the end.
    /// </summary>
    internal static string ExpandAiSyntax(string data)
    {
        string expanded;
        if (data.StartsWith(StringTable.bad(1869657318)))
        {
            int start = 0;
            StringBuilder builder = new StringBuilder();
            while (start >= 0)
            {
                // start points at the opener of the current element; the AI is the text between it
                // and the next ')'.
                int close = data.IndexOf(')', start);
                if (close < 0)
                    throw new PrinterException(11000);

                string ai = data.Substring(start + 1, close - (start + 1));
                // A one-character or empty AI is rejected before parsing.
                if (ai.Length < 2)
                    throw new PrinterException(11000);

                // Non-digit text inside the brackets makes int.Parse throw a FormatException
                // rather than a PrinterException.
                int aiNumber = int.Parse(ai);
                // A missing table entry gives 0, so both unknown AIs and zero entries throw 11000.
                int length = aiLengths[aiNumber] != null ? (int)aiLengths[aiNumber] : 0;
                if (length == 0)
                    throw new PrinterException(11000);

                // Parsing and printing again drops leading zeros, so "01" becomes "1"; a single
                // digit then gets the fixed prefix back before it is written.
                ai = aiNumber.ToString();
                if (ai.Length == 1)
                    ai = StringTable.bad(1869670410) + ai;

                // The next opener after the ')' ends this element's data. When there is none, the
                // data runs to the end and the loop exits with start at -1.
                start = data.IndexOf('(', close);
                int end = start < 0 ? data.Length : start;
                builder.Append(ai + data.Substring(close + 1, end - (close + 1)));

                // Example: "(3103)000750" has table length 10, AI length 4 and 6 data chars, so 6
                // + 4 = 10 passes; with 5 data chars it throws 11000.
                if (length < 0 || ignoredTokens.Contains(StringTable.bad(1869657318) + ai + StringTable.bad(1869657310)))
                {
                    // A separator only goes between elements, never after the last one.
                    if (start >= 0)
                        builder.Append('È');
                }
                else if (end - close - 1 + ai.Length != length)
                {
                    throw new PrinterException(11000);
                }
            }
            expanded = builder.ToString();
        }
        else
        {
            expanded = data;
        }

        // The markers 202–205 carry no data here and are removed from either form.
        string withoutA = expanded.Replace('Ê'.ToString(), string.Empty);
        string withoutB = withoutA.Replace('Ë'.ToString(), string.Empty);
        string withoutC = withoutB.Replace('Ì'.ToString(), string.Empty);
        return withoutC.Replace('Í'.ToString(), string.Empty);
    }

    /// <summary>
    /// Keeps only chars from space through '~' (32–126). The 200 separator and any other char
    /// outside that range are dropped from label text.
    /// </summary>
    private static string sanitizeString(string s)
    {
        int L = s.Length;
        StringBuilder ret = new StringBuilder(L);
        for (int i = 0; i < L; i++)
        {
            char c = s[i];
            if (' ' <= c && c <= '~')
                ret.Append(c);
        }
        return ret.ToString();
    }

    /// <summary>
    /// Tells whether count digits can be taken from pos, skipping 200 separators that sit between
    /// pairs. Digits are read two at a time, so a separator inside a pair fails. For example,
    /// "12È34" with count 4 passes, but "1È234" does not. The method also fails when the text ends
    /// before count digits are read.
    /// </summary>
    private bool HasDigitRun(string data, int pos, int count)
    {
        int length = data.Length;
        while (pos < length && count > 0)
        {
            if (data[pos] == 200)
            {
                pos++;
            }
            else
            {
                int take = Math.Min(2, count);
                if (pos + take > length)
                    return false;
                while (take-- > 0)
                {
                    char c = data[pos++];
                    if (c < '0' || c > '9')
                        return false;
                    count--;
                }
            }
        }
        return count == 0;
    }

    /// <summary>
    /// Packs count digits as one char per pair (values 0–99) and each skipped separator as 'f'
    /// (102). The first char of the result holds how many input chars were consumed, and callers
    /// advance pos by packed[0]. For example, "12È34" with count 4 gives char 5, then 12, 'f' and
    /// 34. There are no bounds or digit checks here, so call it only after HasDigitRun succeeds
    /// with the same arguments.
    /// </summary>
    private string PackDigits(string data, int pos, int count)
    {
        StringBuilder packed = new StringBuilder();
        int start = pos;
        while (count > 0)
        {
            if (data[pos] == 200)
            {
                packed.Append('f');
                pos++;
            }
            else
            {
                count -= 2;
                int high = data[pos++] - 48;
                int low = data[pos++] - 48;
                packed.Append((char)(high * 10 + low));
            }
        }
        return string.Concat(((char)(pos - start)).ToString(), packed.ToString());
    }

    /// <summary>
    /// Chooses code sets greedily. It starts in the digit-pair set 'i' (105) when two digits lead,
    /// in 'g' (103) when the first char is below 32, and in 'h' (104) otherwise; every start is
    /// followed by 'f' (102). Inside the loop, 'g' and 'h' switch to pairs with 'c' (99) only when
    /// four digits follow, while 'i' stays as long as two follow. A 200 separator becomes 'f' in
    /// every set.
    /// </summary>
    private string EncodeAuto(string data)
    {
        StringBuilder codes = new StringBuilder();
        int length = data.Length;
        // Empty input gives just the start value and 'f'.
        if (length == 0)
        {
            codes.Append('h');
            codes.Append('f');
            return codes.ToString();
        }

        int current = data[0];
        char codeSet = 'h';
        int pos = 0;

        // A separator right before the first two digits is skipped by HasDigitRun and packed as
        // 'f', so packed[0] is 3 in that case.
        if (HasDigitRun(data, pos, 2))
        {
            codeSet = 'i';
            codes.Append(codeSet);
            codes.Append('f');
            string packed = PackDigits(data, pos, 2);
            pos += packed[0];
            // The count char at index 0 has already moved pos; the packed codes come from index 1
            // onward.
            BitWriter.AppendFrom(codes, packed, 1);
        }
        else if (current < 32)
        {
            codeSet = 'g';
            codes.Append(codeSet);
            codes.Append('f');
            // In set 'g', control chars 0–31 map to values 64–95.
            codes.Append((char)(current + 64));
            pos++;
        }
        else
        {
            codes.Append(codeSet);
            codes.Append('f');
            // A leading separator in set 'h' gives a second 'f' right after the one that follows
            // the start.
            if (current == 200)
                codes.Append('f');
            else
                codes.Append((char)(current - 32));
            pos++;
        }

        while (pos < length)
        {
            switch (codeSet)
            {
                case 'g':
                    // Two digits would cost two values both ways (switch plus one pair, or two
                    // plain values), while four digits cost three values instead of four.
                    if (HasDigitRun(data, pos, 4))
                    {
                        codeSet = 'i';
                        codes.Append('c');
                        string packed = PackDigits(data, pos, 4);
                        pos += packed[0];
                        BitWriter.AppendFrom(codes, packed, 1);
                    }
                    else
                    {
                        current = data[pos++];
                        if (current == 200)
                        {
                            codes.Append('f');
                        }
                        else if (current > 95)
                        {
                            codeSet = 'h';
                            codes.Append('d');
                            codes.Append((char)(current - 32));
                        }
                        else if (current < 32)
                        {
                            // Control chars stay in set 'g' and map to value + 64.
                            codes.Append((char)(current + 64));
                        }
                        else
                        {
                            codes.Append((char)(current - 32));
                        }
                    }
                    break;

                case 'h':
                    if (HasDigitRun(data, pos, 4))
                    {
                        codeSet = 'i';
                        codes.Append('c');
                        string packed = PackDigits(data, pos, 4);
                        pos += packed[0];
                        BitWriter.AppendFrom(codes, packed, 1);
                    }
                    else
                    {
                        current = data[pos++];
                        if (current == 200)
                        {
                            codes.Append('f');
                        }
                        else if (current < 32)
                        {
                            codeSet = 'g';
                            codes.Append('e');
                            codes.Append((char)(current + 64));
                        }
                        else
                        {
                            codes.Append((char)(current - 32));
                        }
                    }
                    break;

                case 'i':
                    // In the pair set any two more digits stay packed. A lone digit ends the set:
                    // for "123A", 12 is packed at the start, then '3' fails HasDigitRun and
                    // switches to 'h' with 'd', sent as 19.
                    if (HasDigitRun(data, pos, 2))
                    {
                        string packed = PackDigits(data, pos, 2);
                        pos += packed[0];
                        BitWriter.AppendFrom(codes, packed, 1);
                    }
                    else
                    {
                        current = data[pos++];
                        if (current == 200)
                        {
                            codes.Append('f');
                        }
                        else if (current < 32)
                        {
                            codeSet = 'g';
                            codes.Append('e');
                            codes.Append((char)(current + 64));
                        }
                        else
                        {
                            codeSet = 'h';
                            codes.Append('d');
                            codes.Append((char)(current - 32));
                        }
                    }
                    break;
            }
        }
        return codes.ToString();
    }

    /// <summary>
    /// Rebuilds "(AI)data" text from plain AI text for labels and for ParseAiElements. Each step
    /// tries the first 2, 3 and 4 chars as an AI key and takes the first one found in aiLengths, so
    /// the shortest match wins. A fixed element takes its table length minus the AI digits; a
    /// variable element runs to the next 200 separator, which is dropped. Text that cannot be
    /// split, including everything after a failed parse, is added at the end as sanitized plain
    /// text.
    /// </summary>
    internal static string FormatAiString(string data)
    {
        StringBuilder text = new StringBuilder();
        string separator = 'È'.ToString();
        try
        {
            while (true)
            {
                // Leading separators are skipped one at a time before each element.
                if (data.StartsWith(separator))
                {
                    data = data.Substring(1);
                    continue;
                }

                int elementLength = 0;
                int aiLength = 0;
                // For example, with "3103000750", "31" and "310" are not keys, but "3103" is, with
                // length 10.
                for (int n = 2; n < 5; n++)
                {
                    if (data.Length < n)
                        break;
                    // int.Parse throws on non-digit chars. The empty catch below then keeps
                    // whatever has been formatted so far, and the final append adds the rest as
                    // plain text.
                    object entry = aiLengths[int.Parse(data.Substring(0, n))];
                    if (entry != null)
                    {
                        if ((elementLength = (int)entry) != 0)
                        {
                            aiLength = n;
                            break;
                        }
                    }
                }
                // No known AI of 2–4 digits leads the text, so the loop stops and the rest is kept
                // as plain text.
                if (aiLength == 0)
                    break;

                text.Append('(').Append(data, 0, aiLength).Append(')');
                data = data.Substring(aiLength);

                if (elementLength > 0)
                {
                    // Table lengths include the AI digits, so "0109501101020917" gives
                    // elementLength 16 - 2 = 14.
                    elementLength -= aiLength;
                    // When no more than elementLength chars remain, as for a last fixed element,
                    // the loop stops here. The final append then writes those chars after the
                    // "(AI)", which gives the same text, for example "(01)09501101020917".
                    if (data.Length <= elementLength)
                        break;
                    text.Append(sanitizeString(data.Substring(0, elementLength)));
                    data = data.Substring(elementLength);
                }
                else
                {
                    int end = data.IndexOf('È');
                    // A variable element with no separator after it is the last one, and the final
                    // append writes it.
                    if (end < 0)
                        break;
                    // Variable data is copied as is; only fixed data and the leftover tail go
                    // through sanitizeString.
                    text.Append(data, 0, end);
                    data = data.Substring(end + 1);
                }
            }
        }
        catch
        {
        }
        // The leftover text, which may be empty, is filtered to printable ASCII.
        text.Append(sanitizeString(data));
        return text.ToString();
    }

    /// <summary>
    /// Wraps AIs marked by chars 202–205 in parentheses. The marker value minus 200 is the number
    /// of following chars that form the AI: char 202 then "01" gives "(01)", and char 204 then
    /// "3103" gives "(3103)". Other chars are copied unchanged. A marker closer to the end than its
    /// count makes StringBuilder.Append throw ArgumentOutOfRangeException.
    /// </summary>
    internal static string FormatParenthesized(string data)
    {
        StringBuilder text = new StringBuilder();
        int pos = 0;
        while (pos < data.Length)
        {
            char c = data[pos];
            if (c == 202 || c == 203 || c == 204 || c == 205)
            {
                text.Append('(');
                text.Append(data, pos + 1, c - 200);
                text.Append(')');
                pos += 1 + c - 200;
            }
            else
            {
                text.Append(c);
                pos++;
            }
        }
        return text.ToString();
    }

    /// <summary>
    /// Encodes with code sets given in the data. Chars 210, 211 and 212 become 'g', 'h' and 'i'. In
    /// sets 'g' and 'h', a 'g', 'h' or 'i' char that names the other set switches to it with 'e',
    /// 'd' or 'c', so those letters act as switches there and not as data. BuildSymbol calls this
    /// only when the first char is 210–212, so marked[0] is a start value.
    /// </summary>
    private string EncodeExplicit(string data)
    {
        StringBuilder codes = new StringBuilder();
        string marked = data.Replace('Ò', 'g').Replace('Ó', 'h').Replace('Ô', 'i');
        char codeSet = marked[0];
        codes.Append(codeSet);
        int length = marked.Length;
        // The start value is at index 0, so reading begins at 1.
        int pos = 1;
        while (pos < length)
        {
            int current = marked[pos];
            switch (codeSet)
            {
                case 'g':
                    // In set 'g', a marker only switches; chars keep the 'g' mapping, and chars
                    // above 95 are sent as value - 32 without a switch.
                    if (marked[pos] == 'i')
                    {
                        codeSet = 'i';
                        codes.Append('c');
                    }
                    else if (marked[pos] == 'h')
                    {
                        codeSet = 'h';
                        codes.Append('d');
                    }
                    else if (current == 200)
                    {
                        codes.Append('f');
                    }
                    else if (current < 32)
                    {
                        codes.Append((char)(current + 64));
                    }
                    else
                    {
                        codes.Append((char)(current - 32));
                    }
                    pos++;
                    break;

                // Set 'h' has no control-char mapping; every other char is sent as value - 32.
                case 'h':
                    if (marked[pos] == 'i')
                    {
                        codeSet = 'i';
                        codes.Append('c');
                    }
                    else if (marked[pos] == 'g')
                    {
                        codeSet = 'g';
                        codes.Append('e');
                    }
                    else if (current == 200)
                    {
                        codes.Append('f');
                    }
                    else
                    {
                        codes.Append((char)(current - 32));
                    }
                    pos++;
                    break;

                // Set 'i' still packs digit pairs and, like EncodeAuto, leaves for 'g' or 'h' on
                // its own when a non-digit char comes.
                case 'i':
                    if (marked[pos] == 'h')
                    {
                        codeSet = 'h';
                        codes.Append('d');
                        pos++;
                    }
                    else if (marked[pos] == 'g')
                    {
                        codeSet = 'g';
                        codes.Append('e');
                        pos++;
                    }
                    else if (HasDigitRun(marked, pos, 2))
                    {
                        // packed[0] moves pos past the digits and any separators between pairs.
                        string packed = PackDigits(marked, pos, 2);
                        pos += packed[0];
                        BitWriter.AppendFrom(codes, packed, 1);
                    }
                    else
                    {
                        current = marked[pos++];
                        if (current == 200)
                        {
                            codes.Append('f');
                        }
                        else if (current < 32)
                        {
                            codeSet = 'g';
                            codes.Append('e');
                            codes.Append((char)(current + 64));
                        }
                        else
                        {
                            codeSet = 'h';
                            codes.Append('d');
                            codes.Append((char)(current - 32));
                        }
                    }
                    break;

                default:
                    break;
            }
        }
        return codes.ToString();
    }

    /// <summary>
    /// Accepts non-empty text in which every char passes IsValidChar or is one of the marker and
    /// code values the encoders understand: 200, 202–205, 210–212 and 'c' through 'i'. The first
    /// bad char ends the scan; empty text returns false.
    /// </summary>
    internal static bool AllCharactersValid(string data)
    {
        bool valid = data != null && data.Length > 0;
        string text = data;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (!IsValidChar(c) && c != 202 && c != 203 && c != 204 && c != 205 && c != 210 && c != 211 && c != 212 && c != 'g' && c != 'h' && c != 'i' && c != 'c' && c != 'd' && c != 'e' && c != 200 && c != 'f')
            {
                valid = false;
                break;
            }
        }
        return valid;
    }

    /// <summary>
    /// Accepts digits, ASCII letters, space, the 200 separator and a fixed set of punctuation;
    /// chars such as '$', '@', '[' or '^' are rejected.
    /// </summary>
    private static bool IsValidChar(char c)
    {
        if (c >= '0' && c <= '9')
            return true;
        if (c >= 'A' && c <= 'Z')
            return true;
        if (c >= 'a' && c <= 'z')
            return true;
        if (c == 200 || c == '#' || c == '!' || c == '"' || c == '%' || c == '&' || c == '\'' || c == '(' || c == ')' || c == '*' || c == '+' || c == ',' || c == '-' || c == '.' || c == '/' || c == ':' || c == ';' || c == '<' || c == '=' || c == '>' || c == '?' || c == '_')
            return true;
        return c == ' ';
    }

    /// <summary>
    /// True whenever a component mode is still set after Encode, whether or not SymbolLength
    /// reached 9 and a component was drawn.
    /// </summary>
    public override bool GetGS1CompliantFormat()
    {
        return EncodingMode > 0;
    }

    /// <summary>
    /// The value must match the pattern, and CalculateEanChecksum of the first 17 chars, as text,
    /// must equal the last char.
    /// </summary>
    internal static void ValidateSerial18(string value)
    {
        if (!EncoderBase.MatchesPattern(value, StringTable.bad(1869662911)))
            throw new PrinterException(30000, StringTable.bad(1869657302) + value);
        if (EncoderBase.CalculateEanChecksum(value.Substring(0, 17)).ToString() != value.Substring(value.Length - 1, 1))
            throw new PrinterException(30000, StringTable.bad(1869657243) + value);
    }

    /// <summary>
    /// Same steps as ValidateSerial18 on a different pattern, with the check computed over the
    /// first 13 chars.
    /// </summary>
    internal static void ValidateSerial14(string value)
    {
        if (!EncoderBase.MatchesPattern(value, StringTable.bad(1869657171)))
            throw new PrinterException(30000, StringTable.bad(1869657154) + value);
        if (EncoderBase.CalculateEanChecksum(value.Substring(0, 13)).ToString() != value.Substring(value.Length - 1, 1))
            throw new PrinterException(30000, StringTable.bad(1869657100) + value);
    }

    /// <summary>
    /// Sets only an upper bound, so an empty value passes. Each char must occur in a fixed
    /// allowed-chars string, and the message names the first char that does not.
    /// </summary>
    internal static void ValidateCharset(int maxLength, string value, string description)
    {
        if (value.Length > maxLength)
            throw new PrinterException(30000, string.Concat(StringTable.bad(1869658056), description, StringTable.bad(1869658040), value));
        for (int i = 0; i < value.Length; i++)
        {
            if (!StringTable.bad(1869658025).Contains(value.Substring(i, 1)))
                throw new PrinterException(30000, string.Concat(StringTable.bad(1869657938), description, StringTable.bad(1869657907), value.Substring(i, 1)));
        }
    }

    /// <summary>
    /// Same as ValidateCharset plus a lower bound. ParseAiElements passes a minimum of 1, so an
    /// empty element fails.
    /// </summary>
    internal static void ValidateLengthAndCharset(int minLength, int maxLength, string value, string description)
    {
        if (value.Length < minLength || value.Length > maxLength)
            throw new PrinterException(30000, string.Concat(StringTable.bad(1869658056), description, StringTable.bad(1869658040), value));
        for (int i = 0; i < value.Length; i++)
        {
            if (!StringTable.bad(1869658025).Contains(value.Substring(i, 1)))
                throw new PrinterException(30000, string.Concat(StringTable.bad(1869657938), description, StringTable.bad(1869657907), value.Substring(i, 1)));
        }
    }

    /// <summary>
    /// The regular expression is built from two fixed pieces with length placed between them, so
    /// length is part of the pattern the value must match.
    /// </summary>
    internal static void ValidateFixedFormat(int length, string value, string description)
    {
        if (!EncoderBase.MatchesPattern(value, StringTable.bad(1869657893) + length.ToString() + StringTable.bad(1869657880)))
            throw new PrinterException(30000, StringTable.bad(1869658056) + description + StringTable.bad(1869657907) + value);
    }

    /// <summary>
    /// Like ValidateFixedFormat, with the pattern built around both minLength and maxLength.
    /// </summary>
    internal static void ValidateRangeFormat(int minLength, int maxLength, string value, string description)
    {
        if (!EncoderBase.MatchesPattern(value, StringTable.bad(1869657893) + minLength.ToString() + StringTable.bad(1869657873) + maxLength.ToString() + StringTable.bad(1869657880)))
            throw new PrinterException(30000, StringTable.bad(1869658056) + description + StringTable.bad(1869657907) + value);
    }

    /// <summary>
    /// Expects six chars in three two-char fields, checked in order: the first against a fixed
    /// pattern, the second as month and the third as day. allowZeroDay inserts an extra piece into
    /// the day pattern before its final piece. After the patterns pass, one specific day value is
    /// still rejected for five listed months.
    /// </summary>
    internal static void ValidateDate(string value, bool allowZeroDay)
    {
        if (value.Length != 6)
            throw new PrinterException(30000, StringTable.bad(1869657865) + value);
        if (!EncoderBase.MatchesPattern(value.Substring(0, 2), StringTable.bad(1869657839)))
            throw new PrinterException(30000, StringTable.bad(1869657821) + value);

        string month = value.Substring(2, 2);
        if (!EncoderBase.MatchesPattern(month, StringTable.bad(1869657787)))
            throw new PrinterException(30000, StringTable.bad(1869657763) + value);

        string dayPattern = StringTable.bad(1869657722);
        if (allowZeroDay)
            dayPattern += StringTable.bad(1869657686);
        dayPattern += StringTable.bad(1869657672);
        if (!EncoderBase.MatchesPattern(value.Substring(4, 2), dayPattern))
            throw new PrinterException(30000, StringTable.bad(1869657665) + value);

        if (value.Substring(4, 2) == StringTable.bad(1869664994))
        {
            if (month == StringTable.bad(1869657630) || month == StringTable.bad(1869657623) || month == StringTable.bad(1869657608) || month == StringTable.bad(1869657601) || month == StringTable.bad(1869674765))
                throw new PrinterException(30000, StringTable.bad(1869657665) + value);
        }
    }

    /// <summary>
    /// The first 13 chars must match the pattern and carry a correct check digit at index 12. Any
    /// chars after them go through ValidateCharset with a limit of 17, so values of 13 to 30 chars
    /// can pass.
    /// </summary>
    internal static void ValidateGtin13(string value)
    {
        if (value.Length < 13)
            throw new PrinterException(30000, StringTable.bad(1869656570) + value);
        if (!EncoderBase.MatchesPattern(value.Substring(0, 13), StringTable.bad(1869665356)))
            throw new PrinterException(30000, StringTable.bad(1869656506) + value);
        if (EncoderBase.CalculateEanChecksum(value.Substring(0, 12)).ToString() != value.Substring(12, 1))
            throw new PrinterException(30000, StringTable.bad(1869656451) + value);
        if (value.Length > 13)
            ValidateCharset(17, value.Substring(13), StringTable.bad(1869656374));
    }

    /// <summary>
    /// Same 13-char check as ValidateGtin13, but the tail must pass ValidateRangeFormat with 1 to
    /// 12.
    /// </summary>
    internal static void ValidateUpcPlus(string value)
    {
        if (value.Length < 13)
            throw new PrinterException(30000, StringTable.bad(1869656307) + value);
        if (!EncoderBase.MatchesPattern(value.Substring(0, 13), StringTable.bad(1869665356)))
            throw new PrinterException(30000, StringTable.bad(1869656255) + value);
        if (EncoderBase.CalculateEanChecksum(value.Substring(0, 12)).ToString() != value.Substring(12, 1))
            throw new PrinterException(30000, StringTable.bad(1869656204) + value);
        if (value.Length > 13)
            ValidateRangeFormat(1, 12, value.Substring(13), StringTable.bad(1869656147));
    }

    /// <summary>
    /// Requires at least four chars, the whole value matching a fixed pattern, and its first three
    /// chars equal to an entry of currencyCodes.
    /// </summary>
    internal static void ValidateCountryPrefix(string value)
    {
        if (value.Length < 4)
            throw new PrinterException(30000, StringTable.bad(1869656084) + value);
        if (!EncoderBase.MatchesPattern(value, StringTable.bad(1869657050)))
            throw new PrinterException(30000, StringTable.bad(1869657035) + value);

        string code = value.Substring(0, 3);
        for (int i = 0; i < currencyCodes.Length; i++)
        {
            if (currencyCodes[i] == code)
                return;
        }
        throw new PrinterException(30000, StringTable.bad(1869656978) + code + StringTable.bad(1869656942) + value);
    }

    /// <summary>
    /// Same checks as ValidateCountryPrefix with its own length and pattern messages; the
    /// unknown-code message is shared with it.
    /// </summary>
    internal static void ValidatePrefixedNumber(string value)
    {
        if (value.Length < 4)
            throw new PrinterException(30000, StringTable.bad(1869656919) + value);
        if (!EncoderBase.MatchesPattern(value, StringTable.bad(1869657050)))
            throw new PrinterException(30000, StringTable.bad(1869656823) + value);

        string code = value.Substring(0, 3);
        for (int i = 0; i < currencyCodes.Length; i++)
        {
            if (currencyCodes[i] == code)
                return;
        }
        throw new PrinterException(30000, StringTable.bad(1869656978) + code + StringTable.bad(1869656942) + value);
    }

    /// <summary>
    /// Exactly 17 chars matching the pattern, and CalculateEanChecksum of the first 16 must equal
    /// the last char.
    /// </summary>
    internal static void ValidateCheckDigit17(string value)
    {
        if (value.Length != 17)
            throw new PrinterException(30000, StringTable.bad(1869656728) + value);
        if (!EncoderBase.MatchesPattern(value, StringTable.bad(1869656662)))
            throw new PrinterException(30000, StringTable.bad(1869656645) + value);
        if (EncoderBase.CalculateEanChecksum(value.Substring(0, 16)).ToString() != value.Substring(value.Length - 1, 1))
            throw new PrinterException(30000, StringTable.bad(1869656580) + value);
    }

    /// <summary>
    /// At least 7 chars, and the prefix regex must match. The remainder, taken after as many chars
    /// as the match has, counted from the start of the value, must be 1 to 30 allowed chars.
    /// </summary>
    internal static void ValidateFreeText(string value)
    {
        if (value.Length < 7)
            throw new PrinterException(30000, StringTable.bad(1869659573) + value);

        Regex prefix = new Regex(StringTable.bad(1869659498));
        Match match = prefix.Match(value);
        if (match.Success)
        {
            string rest = value.Substring(match.Value.Length);
            ValidateLengthAndCharset(1, 30, rest, StringTable.bad(1869659481));
            return;
        }
        throw new PrinterException(30000, StringTable.bad(1869659391) + value);
    }

    /// <summary>
    /// Exactly 13 chars matching the pattern, with the last char equal to the check over the first
    /// 12; description is placed into each message.
    /// </summary>
    internal static void ValidateLength13(string value, string description)
    {
        if (value.Length != 13)
            throw new PrinterException(30000, StringTable.bad(1869658056) + description + StringTable.bad(1869658040) + value);
        if (!EncoderBase.MatchesPattern(value, StringTable.bad(1869665356)))
            throw new PrinterException(30000, StringTable.bad(1869658056) + description + StringTable.bad(1869657907) + value);
        if (EncoderBase.CalculateEanChecksum(value.Substring(0, 12)).ToString() != value.Substring(value.Length - 1, 1))
            throw new PrinterException(30000, StringTable.bad(1869659292) + description + StringTable.bad(1869657907) + value);
    }

    /// <summary>
    /// The first three chars must be in countryCodes, and the remaining 1 to 9 chars must pass
    /// ValidateLengthAndCharset, so the whole value is 4 to 12 chars.
    /// </summary>
    internal static void ValidateShortPrefixed(string value)
    {
        if (value.Length < 4)
            throw new PrinterException(30000, StringTable.bad(1869659262) + value);

        bool found = false;
        string code = value.Substring(0, 3);
        for (int i = 0; i < countryCodes.Length; i++)
        {
            if (countryCodes[i] == code)
            {
                found = true;
                break;
            }
        }
        if (!found)
            throw new PrinterException(30000, StringTable.bad(1869659170) + code + StringTable.bad(1869656942) + value);

        ValidateLengthAndCharset(1, 9, value.Substring(3), StringTable.bad(1869660157));
    }

    /// <summary>
    /// Exactly three chars, which must equal an entry of countryCodes.
    /// </summary>
    internal static void ValidateThreeDigits(string value)
    {
        if (value.Length != 3)
            throw new PrinterException(30000, StringTable.bad(1869660086) + value);

        bool found = false;
        string code = value;
        for (int i = 0; i < countryCodes.Length; i++)
        {
            if (countryCodes[i] == code)
            {
                found = true;
                break;
            }
        }
        if (!found)
            throw new PrinterException(30000, StringTable.bad(1869659170) + code + StringTable.bad(1869656942) + value);
    }

    /// <summary>
    /// After the countryCodes check on the first three chars, the whole value, prefix included,
    /// goes through ValidateRangeFormat with 3 to 15.
    /// </summary>
    internal static void ValidatePrefixedRange(string value)
    {
        if (value.Length < 4)
            throw new PrinterException(30000, StringTable.bad(1869660040) + value);

        bool found = false;
        string code = value.Substring(0, 3);
        for (int i = 0; i < countryCodes.Length; i++)
        {
            if (countryCodes[i] == code)
            {
                found = true;
                break;
            }
        }
        if (!found)
            throw new PrinterException(30000, StringTable.bad(1869659170) + code + StringTable.bad(1869656942) + value);

        ValidateRangeFormat(3, 15, value, StringTable.bad(1869659991));
    }

    /// <summary>
    /// Four or six chars in two-char fields: the first field uses one pattern, and the second and
    /// optional third share another.
    /// </summary>
    internal static void ValidateDigitPairs(string value)
    {
        if (value.Length != 4 && value.Length != 6)
            throw new PrinterException(30000, StringTable.bad(1869659955) + value);
        if (!EncoderBase.MatchesPattern(value.Substring(0, 2), StringTable.bad(1869659921)))
            throw new PrinterException(30000, StringTable.bad(1869659888) + value);
        if (!EncoderBase.MatchesPattern(value.Substring(2, 2), StringTable.bad(1869659863)))
            throw new PrinterException(30000, StringTable.bad(1869659811) + value);
        if (value.Length == 6 && !EncoderBase.MatchesPattern(value.Substring(4, 2), StringTable.bad(1869659863)))
            throw new PrinterException(30000, StringTable.bad(1869659772) + value);
    }

    /// <summary>
    /// Ten chars: a six-char date with no zero day allowed, then four chars checked as two-char
    /// fields.
    /// </summary>
    internal static void ValidateDateTime(string value)
    {
        if (value.Length != 10)
            throw new PrinterException(30000, StringTable.bad(1869659741) + value);
        ValidateDate(value.Substring(0, 6), false);
        ValidateDigitPairs(value.Substring(6, 4));
    }

    /// <summary>
    /// Twelve chars holding two six-char dates, neither allowed a zero day; it uses the same length
    /// message as ValidateDate.
    /// </summary>
    internal static void ValidateTwoDates(string value)
    {
        if (value.Length != 12)
            throw new PrinterException(30000, StringTable.bad(1869657865) + value);
        ValidateDate(value.Substring(0, 6), false);
        ValidateDate(value.Substring(6, 6), false);
    }

    /// <summary>
    /// The whole value must match one fixed pattern.
    /// </summary>
    internal static void ValidateLiteral(string value)
    {
        if (!EncoderBase.MatchesPattern(value, StringTable.bad(1869659706)))
            throw new PrinterException(30000, StringTable.bad(1869659691) + value);
    }

    /// <summary>
    /// Like ValidateShortPrefixed, but the tail after the three-char code may be 1 to 27 chars.
    /// </summary>
    internal static void ValidateShortTail(string value)
    {
        if (value.Length < 4)
            throw new PrinterException(30000, StringTable.bad(1869658622) + value);

        bool found = false;
        string code = value.Substring(0, 3);
        for (int i = 0; i < countryCodes.Length; i++)
        {
            if (countryCodes[i] == code)
            {
                found = true;
                break;
            }
        }
        if (!found)
            throw new PrinterException(30000, StringTable.bad(1869659170) + code + StringTable.bad(1869656942) + value);

        ValidateLengthAndCharset(1, 27, value.Substring(3), StringTable.bad(1869658541));
    }

    /// <summary>
    /// The first 14 chars must match the pattern, and the char at index 13 must equal the check
    /// over the first 13. An optional tail of 1 to 16 allowed chars may follow.
    /// </summary>
    internal static void ValidateGtin14(string value)
    {
        if (value.Length < 14)
            throw new PrinterException(30000, StringTable.bad(1869658481) + value);
        if (!EncoderBase.MatchesPattern(value.Substring(0, 14), StringTable.bad(1869658412)))
            throw new PrinterException(30000, StringTable.bad(1869658396) + value);
        if (EncoderBase.CalculateEanChecksum(value.Substring(0, 13)).ToString() != value.Substring(13, 1))
            throw new PrinterException(30000, StringTable.bad(1869658336) + value);
        if (value.Length > 14)
            ValidateLengthAndCharset(1, 16, value.Substring(14), StringTable.bad(1869658262));
    }

    /// <summary>
    /// Same rules as ValidateFreeText; only the messages differ.
    /// </summary>
    internal static void ValidateFreeTextAlt(string value)
    {
        if (value.Length < 7)
            throw new PrinterException(30000, StringTable.bad(1869658190) + value);

        Regex prefix = new Regex(StringTable.bad(1869659498));
        Match match = prefix.Match(value);
        if (match.Success)
        {
            string rest = value.Substring(match.Value.Length);
            ValidateLengthAndCharset(1, 30, rest, StringTable.bad(1869658121));
            return;
        }
        throw new PrinterException(30000, StringTable.bad(1869659061) + value);
    }

    /// <summary>
    /// Exactly 18 chars matching the pattern. The check compares CalculateEanChecksum of the first
    /// 13 chars with the char at index 13, so the last four chars are checked only by the pattern.
    /// </summary>
    internal static void ValidateCheckDigit18(string value)
    {
        if (value.Length != 18)
            throw new PrinterException(30000, StringTable.bad(1869658976) + value);
        if (!EncoderBase.MatchesPattern(value, StringTable.bad(1869662911)))
            throw new PrinterException(30000, StringTable.bad(1869658906) + value);
        if (EncoderBase.CalculateEanChecksum(value.Substring(0, 13)).ToString() != value.Substring(13, 1))
            throw new PrinterException(30000, StringTable.bad(1869658837) + value);
    }

    /// <summary>
    /// Twelve chars: a date with no zero day allowed, then six chars checked as three two-char
    /// fields.
    /// </summary>
    internal static void ValidateDateAndDigits(string value)
    {
        if (value.Length != 12)
            throw new PrinterException(30000, StringTable.bad(1869659741) + value);
        ValidateDate(value.Substring(0, 6), false);
        ValidateDigitPairs(value.Substring(6, 6));
    }

    /// <summary>
    /// Same rules as ValidateFreeText with its own messages.
    /// </summary>
    internal static void ValidateFreeTextTail(string value)
    {
        if (value.Length < 7)
            throw new PrinterException(30000, StringTable.bad(1869658742) + value);

        Regex prefix = new Regex(StringTable.bad(1869659498));
        Match match = prefix.Match(value);
        if (match.Success)
        {
            string rest = value.Substring(match.Value.Length);
            ValidateLengthAndCharset(1, 30, rest, StringTable.bad(1869658682));
            return;
        }
        throw new PrinterException(30000, StringTable.bad(1869645294) + value);
    }

    /// <summary>
    /// Exactly 18 chars matching the pattern, with the char at index 17 equal to the check over the
    /// first 17. Unlike ValidateSerial18, the length is tested before the pattern.
    /// </summary>
    internal static void ValidateSerial18Alt(string value)
    {
        if (value.Length != 18)
            throw new PrinterException(30000, StringTable.bad(1869645218) + value);
        if (!EncoderBase.MatchesPattern(value, StringTable.bad(1869662911)))
            throw new PrinterException(30000, StringTable.bad(1869645153) + value);
        if (EncoderBase.CalculateEanChecksum(value.Substring(0, 17)).ToString() != value.Substring(17, 1))
            throw new PrinterException(30000, StringTable.bad(1869645097) + value);
    }

    /// <summary>
    /// Requires 5 to 30 chars, all from the allowed set, and the first four chars must also pass
    /// ValidateFixedFormat with length 4.
    /// </summary>
    internal static void ValidateAlphanumericTail(string value)
    {
        if (value.Length < 5 || value.Length > 30)
            throw new PrinterException(30000, StringTable.bad(1869645027) + value);
        ValidateLengthAndCharset(1, value.Length, value, StringTable.bad(1869644950));
        ValidateFixedFormat(4, value.Substring(0, 4), StringTable.bad(1869644894));
    }

    /// <summary>
    /// Removes every marker and code-set char, formats the result as bracketed text, and then
    /// checks each element by AI. Separators are kept, so FormatAiString ends each variable-length
    /// AI at its separator. An AI with no matching
    /// branch is accepted without a check. Validators throw a PrinterException with code 30000. A
    /// failed parse of the AI or a missing ')' throws other exceptions.
    /// </summary>
    internal static void ParseAiElements(string data)
    {
        // For example, char 210 followed by "10ABC" becomes "10ABC", which FormatAiString turns
        // into "(10)ABC".
        string cleaned = data.Replace('Ê'.ToString(), string.Empty)
            .Replace('Ë'.ToString(), string.Empty)
            .Replace('Ì'.ToString(), string.Empty)
            .Replace('Í'.ToString(), string.Empty)
            .Replace('Ò'.ToString(), string.Empty)
            .Replace('Ó'.ToString(), string.Empty)
            .Replace('Ô'.ToString(), string.Empty);
        string formatted = FormatAiString(cleaned);

        // Drops the leading '(' so that Split gives no empty first piece. Text that does not start
        // with a known AI stays as the first piece, has no ')', and makes Substring throw.
        int start = formatted[0] == '(' ? 1 : 0;
        // Each piece has the form "AI)data", for example "01)09501101020917".
        string[] elements = formatted.Substring(start).Split(new char[] { '(' });

        for (int i = 0; i < elements.Length; i++)
        {
            int close = elements[i].IndexOf(')');
            string ai = elements[i].Substring(0, close);
            string content = elements[i].Substring(close + 1);
            // aiNumber drives the range branches; the other branches compare the AI text exactly,
            // so leading zeros matter there.
            int aiNumber = int.Parse(ai);

            // Branches are tested in order and the chain stops at the first match, so overlapping
            // ranges go to the earlier branch: 3530–3559 and 3620–3669 are checked by the first
            // six-digit branch.
            if (ai == StringTable.bad(1869661901))
                ValidateSerial18(content);
            else if (ai == StringTable.bad(1869661162) || ai == StringTable.bad(1869657630))
                ValidateSerial14(content);
            else if (ai == StringTable.bad(1869672873))
                ValidateCharset(20, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869644819));
            else if (ai == StringTable.bad(1869674765) || ai == StringTable.bad(1869645815) || ai == StringTable.bad(1869665001) || ai == StringTable.bad(1869645800) || ai == StringTable.bad(1869645793) || ai == StringTable.bad(1869674758))
                ValidateDate(content, true);
            else if (ai == StringTable.bad(1869645786))
                ValidateFixedFormat(2, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869645779));
            else if (ai == StringTable.bad(1869674716))
                ValidateCharset(20, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869645755));
            else if (ai == StringTable.bad(1869645729))
                ValidateCharset(30, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869645723));
            else if (ai == StringTable.bad(1869645650))
                ValidateCharset(30, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869645636));
            else if (ai == StringTable.bad(1869652634))
                ValidateRangeFormat(1, 6, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869645609));
            else if (ai == StringTable.bad(1869645568))
                ValidateCharset(20, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869645562));
            else if (ai == StringTable.bad(1869654146))
                ValidateCharset(30, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869645525));
            else if (ai == StringTable.bad(1869645493))
                ValidateCharset(30, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869645487));
            else if (ai == StringTable.bad(1869645450))
                ValidateGtin13(content);
            else if (ai == StringTable.bad(1869654132))
                ValidateCharset(20, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869645436));
            else if (ai == StringTable.bad(1869645404))
                ValidateUpcPlus(content);
            else if (ai == StringTable.bad(1869645398))
                ValidateRangeFormat(1, 8, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869645391));
            else if (aiNumber >= 3100 && aiNumber <= 3169 || (aiNumber >= 3200 && aiNumber <= 3299 || (aiNumber >= 3500 && aiNumber <= 3579 || aiNumber >= 3600 && aiNumber <= 3669)))
                ValidateFixedFormat(6, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869645366));
            else if (aiNumber >= 3300 && aiNumber <= 3369 || (aiNumber >= 3400 && aiNumber <= 3499 || (aiNumber >= 3530 && aiNumber <= 3559 || aiNumber >= 3620 && aiNumber <= 3699)))
                ValidateFixedFormat(6, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869645340));
            else if (aiNumber >= 3370 && aiNumber <= 3379)
                ValidateFixedFormat(6, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869645317));
            else if (ai == StringTable.bad(1869644256))
                ValidateRangeFormat(1, 8, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869644249));
            else if (aiNumber >= 3900 && aiNumber <= 3909)
                ValidateRangeFormat(1, 15, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869644195));
            else if (aiNumber >= 3910 && aiNumber <= 3919)
                ValidateCountryPrefix(content);
            else if (aiNumber >= 3920 && aiNumber <= 3929)
                ValidateRangeFormat(1, 15, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869644154));
            else if (aiNumber >= 3930 && aiNumber <= 3939)
                ValidatePrefixedNumber(content);
            else if (aiNumber >= 3940 && aiNumber <= 3949)
                ValidateFixedFormat(4, content, StringTable.bad(1869644099));
            else if (ai == StringTable.bad(1869655486))
                ValidateLengthAndCharset(1, 30, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869644057));
            else if (ai == StringTable.bad(1869643980))
                ValidateFreeText(content);
            else if (ai == StringTable.bad(1869643974))
                ValidateCheckDigit17(content);
            else if (ai == StringTable.bad(1869643960))
                ValidateLengthAndCharset(1, 30, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869643954));
            else if (ai == StringTable.bad(1869655446))
                ValidateLength13(content, StringTable.bad(1869643935));
            else if (ai == StringTable.bad(1869643881))
                ValidateLength13(content, StringTable.bad(1869643875));
            else if (ai == StringTable.bad(1869643821))
                ValidateLength13(content, StringTable.bad(1869643815));
            else if (ai == StringTable.bad(1869644795))
                ValidateLength13(content, StringTable.bad(1869644781));
            else if (ai == StringTable.bad(1869655432))
                ValidateLength13(content, StringTable.bad(1869644718));
            else if (ai == StringTable.bad(1869644651))
                ValidateLength13(content, StringTable.bad(1869644637));
            else if (ai == StringTable.bad(1869644585))
                ValidateLength13(content, StringTable.bad(1869644579));
            else if (ai == StringTable.bad(1869644531))
                ValidateLengthAndCharset(1, 20, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869644517));
            else if (ai == StringTable.bad(1869644447))
                ValidateShortPrefixed(content);
            else if (ai == StringTable.bad(1869655406) || ai == StringTable.bad(1869644433) || ai == StringTable.bad(1869644427) || ai == StringTable.bad(1869655392))
                ValidateThreeDigits(content);
            else if (ai == StringTable.bad(1869644413))
                ValidatePrefixedRange(content);
            else if (ai == StringTable.bad(1869644407))
                ValidateLengthAndCharset(1, 3, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869644393));
            else if (ai == StringTable.bad(1869644333))
                ValidateFixedFormat(13, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869644320));
            else if (ai == StringTable.bad(1869644288))
                ValidateLengthAndCharset(1, 30, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647355));
            else if (ai == StringTable.bad(1869647297))
                ValidateDateTime(content);
            else if (ai == StringTable.bad(1869647284))
                ValidateRangeFormat(1, 4, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647279));
            else if (ai == StringTable.bad(1869647254))
                ValidateLengthAndCharset(1, 12, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647241));
            else if (ai == StringTable.bad(1869647220))
                ValidateDate(content, false);
            else if (ai == StringTable.bad(1869647215))
                ValidateTwoDates(content);
            else if (ai == StringTable.bad(1869647202))
                ValidateLengthAndCharset(1, 3, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647189));
            else if (ai == StringTable.bad(1869647154))
                ValidateLengthAndCharset(1, 10, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647141));
            else if (ai == StringTable.bad(1869647119))
                ValidateLiteral(content);
            else if (aiNumber >= 7020 && aiNumber <= 7022)
            {
                // 7020, 7021 and 7022 share one check of 1 to 20 allowed chars and differ only in
                // the label added to the message.
                string label = StringTable.bad(1869647106);
                if (aiNumber == 7021)
                    label = StringTable.bad(1869647077);
                if (aiNumber == 7022)
                    label = StringTable.bad(1869647053);
                ValidateLengthAndCharset(1, 20, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647035) + label);
            }
            else if (aiNumber == 7023)
                ValidateAlphanumericTail(content);
            else if (aiNumber >= 7030 && aiNumber <= 7039)
                ValidateShortTail(content);
            else if (aiNumber >= 710 && aiNumber <= 714)
                ValidateLengthAndCharset(1, 20, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647020));
            else if (ai == StringTable.bad(1869646964))
                ValidateFixedFormat(14, content, StringTable.bad(1869646959));
            else if (ai == StringTable.bad(1869646886))
                ValidateLengthAndCharset(1, 20, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869646873));
            else if (ai == StringTable.bad(1869647854))
                ValidateGtin14(content);
            else if (ai == StringTable.bad(1869674709))
                ValidateFreeTextAlt(content);
            else if (ai == StringTable.bad(1869647841))
                ValidateFixedFormat(6, content, StringTable.bad(1869647828));
            else if (ai == StringTable.bad(1869647796))
                ValidateCheckDigit18(content);
            else if (ai == StringTable.bad(1869647791))
                ValidateLengthAndCharset(1, 34, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647778));
            else if (ai == StringTable.bad(1869647731))
                ValidateDateAndDigits(content);
            else if (ai == StringTable.bad(1869647718))
                ValidateFreeTextTail(content);
            else if (ai == StringTable.bad(1869647705))
                ValidateRangeFormat(1, 12, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647692));
            else if (ai == StringTable.bad(1869647646))
                ValidateLengthAndCharset(1, 20, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647633));
            else if (ai == StringTable.bad(1869647610))
                ValidateLengthAndCharset(1, 30, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647597));
            else if (ai == StringTable.bad(1869647567) || ai == StringTable.bad(1869647554))
                ValidateSerial18Alt(content);
            else if (ai == StringTable.bad(1869647541))
                ValidateRangeFormat(1, 10, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647528));
            else if (ai == StringTable.bad(1869647480))
                ValidateLengthAndCharset(1, 25, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647475));
            else if (ai == StringTable.bad(1869647433))
                ValidateLengthAndCharset(1, 70, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869647420));
            else if (ai == StringTable.bad(1869647360))
                ValidateFixedFormat(4, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869646331));
            else if (ai == StringTable.bad(1869646294))
                ValidateLengthAndCharset(1, 70, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869646281));
            else if (ai == StringTable.bad(1869674751))
                ValidateLengthAndCharset(1, 30, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869646248));
            else if (aiNumber >= 91 && aiNumber <= 99)
                ValidateLengthAndCharset(1, 30, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869646189));
            else if (ai == StringTable.bad(1869646154))
                ValidateLengthAndCharset(1, 70, content, StringTable.bad(1869657318) + ai + StringTable.bad(1869646141));
        }
    }
}
