/*
 * Builds the mod's settings and per-trader dialog content from Config/TraderDiscountClean.xml
 * under the given folder. Load first resets every static field to built-in values, then overrides
 * them with whatever the XML supplies. Settings go through IntOf, outcome pools and trader lines
 * through ReadLines, and each Trader element becomes a TdcTrader stored by its number. Parse
 * errors are caught and logged, so anything read before the failure stays in place. ApplyDefaults
 * always runs last, which guarantees non-empty outcome pools and at least one trader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

// Central configuration for Trader Discount Cleaning, loaded from
// Config/TraderDiscountClean.xml. Holds tunable behaviour plus the per-trader
// dialog content keyed by numeric trader id.
public static class TdcConfig
{
    // Settings
    public static int CleaningSeconds = 8;
    public static int SuccessChance = 75;
    public static int HurtChance = 20;
    public static int HurtHealthPercentMin = 10;
    public static int HurtHealthPercentMax = 20;
    public static int HungerThirstChance = 40;
    public static int HungerThirstAmount = 15;

    // Outcome line pools
    public static List<TdcLine> FailLines = new List<TdcLine>();
    public static List<TdcLine> InjuryLines = new List<TdcLine>();
    public static List<TdcLine> StunLines = new List<TdcLine>();
    public static List<TdcLine> HungerLines = new List<TdcLine>();
    public static List<TdcLine> ThirstLines = new List<TdcLine>();

    /// <summary>
    /// Keyed by TdcTrader.Num; Load only stores traders with a positive num, and a later element
    /// with the same num replaces an earlier one.
    /// </summary>
    public static Dictionary<int, TdcTrader> Traders = new Dictionary<int, TdcTrader>();

    // Loads the config from the mod's own folder.
    public static void Load(string modDir)
    {
        // baked defaults
        CleaningSeconds = 8; SuccessChance = 75; HurtChance = 20; HurtHealthPercentMin = 10; HurtHealthPercentMax = 20; HungerThirstChance = 40; HungerThirstAmount = 15;
        // New lists are created rather than cleared, so a repeated Load starts from empty pools;
        // any list reference obtained before the reload keeps its old contents.
        FailLines = new List<TdcLine>(); InjuryLines = new List<TdcLine>(); StunLines = new List<TdcLine>(); HungerLines = new List<TdcLine>(); ThirstLines = new List<TdcLine>();
        Traders = new Dictionary<int, TdcTrader>();

        try
        {
            string path = Path.Combine(Path.Combine(modDir, "Config"), "TraderDiscountClean.xml");
            // A missing file is not treated as an error: the reset values stand and ApplyDefaults
            // fills the rest.
            if (File.Exists(path))
            {
                // A malformed file throws here and lands in the catch below, leaving the reset
                // values unchanged.
                XElement root = XDocument.Load(path).Root;

                XElement settings = root.Element("Settings");
                if (settings != null)
                {
                    // The current value is passed as the fallback, so a missing or non-numeric
                    // element keeps the built-in default.
                    CleaningSeconds = IntOf(settings, "CleaningSeconds", CleaningSeconds);
                    SuccessChance = IntOf(settings, "SuccessChance", SuccessChance);
                    HurtChance = IntOf(settings, "HurtChance", HurtChance);
                    HurtHealthPercentMin = IntOf(settings, "HurtHealthPercentMin", HurtHealthPercentMin);
                    HurtHealthPercentMax = IntOf(settings, "HurtHealthPercentMax", HurtHealthPercentMax);
                    HungerThirstChance = IntOf(settings, "HungerThirstChance", HungerThirstChance);
                    HungerThirstAmount = IntOf(settings, "HungerThirstAmount", HungerThirstAmount);
                }

                ReadLines(root.Element("FailLines"), FailLines);
                ReadLines(root.Element("InjuryLines"), InjuryLines);
                ReadLines(root.Element("StunLines"), StunLines);
                ReadLines(root.Element("HungerLines"), HungerLines);
                ReadLines(root.Element("ThirstLines"), ThirstLines);

                // Only Trader elements that are direct children of the root are read.
                foreach (XElement tEl in root.Elements("Trader"))
                {
                    TdcTrader t = new TdcTrader();
                    // A missing or unparsable num yields 0, and such a trader is dropped at the
                    // end of the loop.
                    t.Num = AttrInt(tEl, "num", 0);
                    t.Id = AttrStr(tEl, "id", "");
                    t.Name = AttrStr(tEl, "name", "");
                    string col = AttrStr(tEl, "color", "FFD200");
                    // A leading '#' is removed, so "#00FF00" is stored as "00FF00"; without the
                    // attribute the colour is FFD200.
                    t.Color = col.TrimStart('#');

                    ReadLines(tEl.Element("AskLines"), t.AskLines);
                    ReadLines(tEl.Element("OfferLines"), t.OfferLines);
                    ReadNarrations(tEl.Element("Narrations"), t.Narrations);

                    XElement revealsEl = tEl.Element("Reveals");
                    if (revealsEl != null)
                    {
                        foreach (XElement tier in revealsEl.Elements("Tier"))
                        {
                            // A Tier without a valid non-negative percent is skipped, and so is a
                            // tier with no usable lines. A repeated percent replaces the earlier
                            // pool but is listed in TierPercents only once, at its first position.
                            int pct = AttrInt(tier, "percent", -1);
                            if (pct < 0) continue;
                            List<TdcLine> pool = new List<TdcLine>();
                            ReadLinesFrom(tier, pool);
                            if (pool.Count > 0)
                            {
                                t.Reveals[pct] = pool;
                                if (!t.TierPercents.Contains(pct)) t.TierPercents.Add(pct);
                            }
                        }
                    }

                    XElement voicesEl = tEl.Element("Voices");
                    if (voicesEl != null)
                    {
                        foreach (XElement vEl in voicesEl.Elements("Voice"))
                        {
                            // Triggers are stored lower-cased, so lookups must use lower case.
                            // Several Voice elements with the same trigger add up to one list of
                            // sounds.
                            string trigger = AttrStr(vEl, "trigger", "").ToLowerInvariant();
                            string sound = AttrStr(vEl, "sound", "");
                            if (trigger.Length == 0 || sound.Length == 0) continue;
                            List<string> list;
                            if (!t.Voices.TryGetValue(trigger, out list)) { list = new List<string>(); t.Voices[trigger] = list; }
                            list.Add(sound);
                        }
                    }

                    if (t.Num > 0) Traders[t.Num] = t;
                }
            }
        }
        catch (Exception e)
        {
            // Only the message is logged; settings and traders read before the exception remain,
            // and ApplyDefaults below still runs.
            Debug.LogWarning("[TraderDiscountClean] Config load failed, using defaults: " + e.Message);
        }

        ApplyDefaults();
    }

    private static int IntOf(XElement parent, string name, int def)
    {
        XElement e = parent.Element(name);
        int v;
        // Surrounding whitespace is trimmed, so " 12 " parses as 12; anything non-numeric falls
        // back to def.
        if (e != null && int.TryParse(e.Value.Trim(), out v)) return v;
        return def;
    }

    private static int AttrInt(XElement e, string name, int def)
    {
        XAttribute a = e.Attribute(name);
        int v;
        if (a != null && int.TryParse(a.Value.Trim(), out v)) return v;
        return def;
    }

    private static string AttrStr(XElement e, string name, string def)
    {
        XAttribute a = e.Attribute(name);
        // A whitespace-only attribute counts as absent and returns def.
        return (a != null && a.Value.Trim().Length > 0) ? a.Value.Trim() : def;
    }

    // Reads <Line gender="male">text</Line> children into a list (text = element value).
    private static void ReadLines(XElement parent, List<TdcLine> into)
    {
        if (parent == null) return;
        // ReadLinesFrom has no null check because reveal tiers call it directly with an element
        // that already exists.
        ReadLinesFrom(parent, into);
    }

    private static void ReadLinesFrom(XElement parent, List<TdcLine> into)
    {
        foreach (XElement l in parent.Elements("Line"))
        {
            // Blank or whitespace-only lines are skipped. Gender is lower-cased and left empty
            // when the attribute is missing.
            string text = (l.Value ?? "").Trim();
            if (text.Length == 0) continue;
            TdcLine line = new TdcLine();
            line.Text = text;
            XAttribute g = l.Attribute("gender");
            line.Gender = (g != null) ? g.Value.Trim().ToLowerInvariant() : "";
            into.Add(line);
        }
    }

    // Reads <Narration sound="Voice_01" image="Dialog_Image_01" gender="">text</Narration> children.
    private static void ReadNarrations(XElement parent, List<TdcNarration> into)
    {
        if (parent == null) return;
        foreach (XElement n in parent.Elements("Narration"))
        {
            // Follows the same rules as ReadLinesFrom: empty text is skipped, and missing sound,
            // image or gender attributes become empty strings.
            string text = (n.Value ?? "").Trim();
            if (text.Length == 0) continue;
            TdcNarration nar = new TdcNarration();
            nar.Text = text;
            XAttribute snd = n.Attribute("sound");
            nar.Sound = (snd != null) ? snd.Value.Trim() : "";
            XAttribute img = n.Attribute("image");
            nar.Image = (img != null) ? img.Value.Trim() : "";
            XAttribute g = n.Attribute("gender");
            nar.Gender = (g != null) ? g.Value.Trim().ToLowerInvariant() : "";
            into.Add(nar);
        }
    }

    // Safety net so an absent trader element or empty line pools still work.
    private static void ApplyDefaults()
    {
        // CleaningSeconds is the only setting clamped here; chances and amounts are kept exactly
        // as loaded.
        if (CleaningSeconds < 1) CleaningSeconds = 1;
        // Each pool gets its fallback line only if nothing was loaded into it.
        AddDefault(FailLines, "Not today. Come back tomorrow.");
        AddDefault(InjuryLines, "You hurt yourself cleaning up.");
        AddDefault(StunLines, "The room spins for a moment...");
        AddDefault(HungerLines, "All that work made you hungry.");
        AddDefault(ThirstLines, "All that work made you thirsty.");

        // If no trader was loaded, synthesize trader 1 so reveals at least work.
        if (Traders.Count == 0)
        {
            // This runs only when no trader survived loading, for example when the file is absent
            // or every num is 0 or below.
            TdcTrader t = new TdcTrader();
            t.Num = 1;
            t.Name = "";
            t.Color = "FFD200";
            AddDefaultLine(t.AskLines, "Any chance of a discount?");
            AddDefaultLine(t.OfferLines, "Clean up my shop and we'll talk.");
            TdcNarration nar = new TdcNarration(); nar.Text = "You tidy up the shop..."; t.Narrations.Add(nar);
            // Each default tier gets one line. Tier 0 reads "No discount today, but thanks.",
            // while tier 5, for instance, reads "5 percent off."
            int[] pcts = new int[] { 0, 2, 5, 10, 15 };
            foreach (int p in pcts)
            {
                List<TdcLine> pool = new List<TdcLine>();
                TdcLine l = new TdcLine(); l.Text = (p == 0) ? "No discount today, but thanks." : (p + " percent off."); pool.Add(l);
                t.Reveals[p] = pool;
                t.TierPercents.Add(p);
            }
            Traders[1] = t;
        }
    }

    private static void AddDefault(List<TdcLine> list, string text)
    {
        // Adds the fallback only to an empty list, unlike AddDefaultLine below, which always
        // appends.
        if (list.Count == 0) { TdcLine l = new TdcLine(); l.Text = text; list.Add(l); }
    }
    private static void AddDefaultLine(List<TdcLine> list, string text)
    {
        TdcLine l = new TdcLine(); l.Text = text; list.Add(l);
    }
}
