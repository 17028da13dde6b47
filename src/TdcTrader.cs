/*
 * Plain data holders for one trader's dialogue content, discount tiers and voice clips. The popup
 * controller picks from these lists, and lines and narrations may be limited to one player gender.
 */
using System.Collections.Generic;

public class TdcTrader
{
    public int Num = 0;
    public string Id = "";
    public string Name = "";
    public string Color = "FFD200";
    public List<TdcLine> AskLines = new List<TdcLine>();
    public List<TdcLine> OfferLines = new List<TdcLine>();
    public List<TdcNarration> Narrations = new List<TdcNarration>();
    /// <summary>
    /// Keyed by discount percent; a tier with no entry here gets a generic "N percent off." text.
    /// </summary>
    public Dictionary<int, List<TdcLine>> Reveals = new Dictionary<int, List<TdcLine>>();
    /// <summary>
    /// Drawn uniformly; an empty list gives a 0 percent discount.
    /// </summary>
    public List<int> TierPercents = new List<int>();
    public Dictionary<string, List<string>> Voices = new Dictionary<string, List<string>>(); // trigger -> audio file paths (relative to mod folder) or game sound names
}

public class TdcLine
{
    public string Text = "";
    /// <summary>
    /// Empty suits any player, otherwise matched exactly against "male" or "female".
    /// </summary>
    public string Gender = "";
}

public class TdcNarration
{
    public string Text = "";
    public string Sound = "";
    public string Image = "";
    public string Gender = "";
}
