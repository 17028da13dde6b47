/*
 * Checks how TdcConfig.Load reads Config/TraderDiscountClean.xml from a mod folder: settings, line
 * pools, traders with their lines, narrations, reveal tiers and voices, and the defaults it falls
 * back to. The first two tests write their XML into a fresh temporary folder. The last one reads
 * the config shipped in the test folder.
 */
using System;
using System.IO;
using Xunit;

// Every test shares the mod's static config, the stand-in game and Unity's random numbers.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConfigTests
{
    /// <summary>
    /// Each call makes a new folder, which keeps tests apart. A null xml leaves the Config folder
    /// empty, which is the missing-file case.
    /// </summary>
    private static string ModFolder(string xml)
    {
        string dir = Path.Combine(Path.GetTempPath(), "tdc-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "Config"));
        if (xml != null) File.WriteAllText(Path.Combine(dir, "Config", "TraderDiscountClean.xml"), xml);
        return dir;
    }

    [Fact]
    public void LoadReadsSettingsPoolsAndTraders()
    {
        TdcConfig.Load(ModFolder(@"<TraderDiscountClean>
  <Settings><CleaningSeconds> 3 </CleaningSeconds><SuccessChance>1.5</SuccessChance><HurtChance>0</HurtChance></Settings>
  <FailLines><Line>No.</Line><Line> </Line></FailLines>
  <InjuryLines><Line>Cut.</Line></InjuryLines><StunLines><Line>Dizzy.</Line></StunLines>
  <HungerLines><Line>Hungry.</Line></HungerLines><ThirstLines><Line>Thirsty.</Line></ThirstLines>
  <Trader num='2' id='npcTraderRekt' name=' Rekt ' color='##FF0000'>
    <AskLines><Line>Discount?</Line></AskLines>
    <OfferLines><Line gender='Male'>Mop, pal.</Line><Line gender='female'>Mop, lady.</Line></OfferLines>
    <Narrations><Narration sound='Sounds/mop.ogg' image='Images/mop.png' gender='FEMALE'>You mop.</Narration><Narration>  </Narration></Narrations>
    <Reveals>
      <Tier percent='0'><Line>Nothing.</Line></Tier><Tier percent='x'><Line>Skipped.</Line></Tier>
      <Tier percent='5'><Line> </Line></Tier><Tier percent='15'><Line>Fifteen.</Line></Tier><Tier percent='0'><Line>Zero.</Line></Tier>
    </Reveals>
    <Voices><Voice trigger='GOOD' sound='Sounds/a.wav' /><Voice trigger='good' sound='cheer' /><Voice trigger='bad' sound='' /></Voices>
  </Trader>
  <Trader num='0' name='Dropped'><AskLines><Line>Hm?</Line></AskLines></Trader>
</TraderDiscountClean>"));

        // Values are trimmed before parsing, so " 3 " reads as 3. HurtHealthPercentMax is absent
        // from the XML, so 20 is its default. The expected 75 shows that a SuccessChance of 1.5 is
        // not taken as written.
        Assert.Equal(3, TdcConfig.CleaningSeconds);
        Assert.Equal(75, TdcConfig.SuccessChance);
        Assert.Equal(0, TdcConfig.HurtChance);
        Assert.Equal(20, TdcConfig.HurtHealthPercentMax);
        // A blank line is dropped from its pool.
        Assert.Equal(new[] { "No." }, TdcConfig.FailLines.ConvertAll(l => l.Text));
        Assert.Equal("Thirsty.", TdcConfig.ThirstLines[0].Text);

        // The trader with num 0 is left out, which leaves one.
        TdcTrader t = Assert.Single(TdcConfig.Traders).Value;
        // The name is trimmed and the leading # marks are stripped from the color.
        Assert.Equal((2, "npcTraderRekt", "Rekt", "FF0000"), (t.Num, t.Id, t.Name, t.Color));
        Assert.Equal("Discount?", t.AskLines[0].Text);
        // Gender attributes are lowercased.
        Assert.Equal(new[] { "male", "female" }, t.OfferLines.ConvertAll(l => l.Gender));
        TdcNarration n = Assert.Single(t.Narrations);
        Assert.Equal(("You mop.", "Sounds/mop.ogg", "Images/mop.png", "female"), (n.Text, n.Sound, n.Image, n.Gender));
        // Tier 'x' is skipped, and so is tier 5, whose only line is blank. The second tier 0
        // replaces the first, as its line shows.
        Assert.Equal(new[] { 0, 15 }, t.TierPercents);
        Assert.Equal("Zero.", t.Reveals[0][0].Text);
        // Trigger names are lowercased and gather every sound given for them, in order. A voice
        // with an empty sound is dropped, and a trigger left with none gets no key.
        Assert.Equal(new[] { "Sounds/a.wav", "cheer" }, t.Voices["good"]);
        Assert.False(t.Voices.ContainsKey("bad"));
    }

    [Fact]
    public void LoadFallsBackToDefaultsWhenTheFileIsMissingOrMalformed()
    {
        TdcConfig.Load(ModFolder("<TraderDiscountClean><Settings><CleaningSeconds>0</CleaningSeconds></Settings><FailLines><Line>Kept.</Line></FailLines></TraderDiscountClean>"));
        // A CleaningSeconds of 0 comes back as 1, and the file's own fail line is kept.
        Assert.Equal(1, TdcConfig.CleaningSeconds);
        Assert.Equal("Kept.", Assert.Single(TdcConfig.FailLines).Text);

        // null is a missing file, and the second string is XML cut short.
        foreach (string xml in new[] { null, "<TraderDiscountClean><Settings>" })
        {
            string console = Game.Console(() => TdcConfig.Load(ModFolder(xml)));
            // Only the malformed file prints the load failure, yet both give the same built-in
            // defaults, including one trader numbered 1 with tiers 0, 2, 5, 10 and 15.
            Assert.Equal(xml != null, console.Contains("Config load failed"));
            Assert.Equal(8, TdcConfig.CleaningSeconds);
            Assert.Equal("Not today. Come back tomorrow.", Assert.Single(TdcConfig.FailLines).Text);
            TdcTrader t = Assert.Single(TdcConfig.Traders).Value;
            Assert.Equal(1, t.Num);
            Assert.Equal(new[] { 0, 2, 5, 10, 15 }, t.TierPercents);
            Assert.Equal("15 percent off.", t.Reveals[15][0].Text);
        }
    }

    [Fact]
    public void TheShippedConfigHoldsEachTraderWithItsTiers()
    {
        // Reads the config shipped in the test folder, which the build made a mod folder.
        TdcConfig.Load(AppContext.BaseDirectory);
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, TdcConfig.Traders.Keys);
        foreach (TdcTrader t in TdcConfig.Traders.Values)
        {
            Assert.NotEmpty(t.AskLines);
            Assert.NotEmpty(t.OfferLines);
            Assert.NotEmpty(t.Narrations);
            // Each shipped trader needs a 0 tier and at least one more.
            Assert.Contains(0, t.TierPercents);
            Assert.True(t.TierPercents.Count > 1);
        }
    }
}
