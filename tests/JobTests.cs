using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JobTests
{
    /// <summary>
    /// The fixed settings give a 2 s cleaning, an injury of exactly 10 percent and a hunger or
    /// thirst loss of 15. The settings string and the trader XML are appended, and trader 2 has a
    /// single 15 percent tier.
    /// </summary>
    private static string Config(string settings, string trader) => @"<TraderDiscountClean>
  <Settings><CleaningSeconds>2</CleaningSeconds><HurtHealthPercentMin>10</HurtHealthPercentMin><HurtHealthPercentMax>10</HurtHealthPercentMax><HungerThirstAmount>15</HungerThirstAmount>" + settings + @"</Settings>
  <FailLines><Line>No.</Line></FailLines><InjuryLines><Line>Cut.</Line></InjuryLines><StunLines><Line>Dizzy.</Line></StunLines>
  <HungerLines><Line>Hungry.</Line></HungerLines><ThirstLines><Line>Thirsty.</Line></ThirstLines>
  <Trader num='2' name='Rekt' color='FF0000'>
    <AskLines><Line>Discount?</Line></AskLines><OfferLines><Line>Mop.</Line></OfferLines>
    <Reveals><Tier percent='15'><Line>Fifteen.</Line></Tier></Reveals>" + trader + @"
  </Trader>
</TraderDiscountClean>";

    /// <summary>
    /// Closing the popup at once still counts the attempt for that trader and day.
    /// </summary>
    private static Visit Attempt(EntityPlayerLocal player, EntityNPC trader)
    {
        Visit visit = new Visit(player, trader);
        Assert.True(visit.Offered);
        visit.Choose();
        visit.Close();
        return visit;
    }

    [Fact]
    public void TheDailyGateAllowsOneAttemptPerTraderAndDay()
    {
        EntityPlayerLocal player = new EntityPlayerLocal { IsMale = true };
        EntityNPC rekt = Game.Trader(2), stranger = Game.Trader(0);
        Game.Day(1);
        Attempt(player, rekt);
        // A second visit to the same trader on the same day is not offered.
        Assert.False(new Visit(player, rekt).Offered);
        // An NPC without tdcTraderNum has a gate of its own, and leaves trader 1's open.
        Attempt(player, stranger);
        Assert.False(new Visit(player, stranger).Offered);
        Assert.True(new Visit(player, Game.Trader(1)).Offered);
        // A new day reopens both gates.
        Game.Day(2);
        Assert.True(new Visit(player, rekt).Offered);
        Assert.True(new Visit(player, stranger).Offered);
    }

    [Fact]
    public void TheTraderActionSetsTheCurrentTrader()
    {
        EntityPlayerLocal player = new EntityPlayerLocal();
        Game.Day(1);
        Attempt(player, Game.Trader(4));
        Assert.Equal(4f, player.Buffs.GetCustomVar("tdcCurTraderNum"));
        // Choosing with an unnumbered NPC sets tdcCurTraderNum to 0 rather than removing it.
        new Visit(player, Game.Trader(0)).Choose();
        Assert.True(player.Buffs.HasCustomVar("tdcCurTraderNum"));
        Assert.Equal(0f, player.Buffs.GetCustomVar("tdcCurTraderNum"));
    }

    [Fact]
    public void ASuccessfulVisitRevealsTheDiscountThenTheAftermath()
    {
        Game.WithConfig(Config("<SuccessChance>100</SuccessChance><HurtChance>100</HurtChance><HungerThirstChance>100</HungerThirstChance>",
            "<Narrations><Narration>You mop.</Narration></Narrations>"), () =>
        {
            Game.Day(1);
            // A fixed seed keeps the random picks of this visit the same on every run.
            UnityEngine.Random.InitState(2);
            Visit visit = new Visit(new EntityPlayerLocal { IsMale = true }, Game.Trader(2));
            EntityStats stats = visit.Player.Stats;
            // Low health and food show how far the aftermath can lower them.
            stats.Health.Value = 5f;
            stats.Food.Value = 10f;
            visit.Choose();
            // The ask line has no speaker prefix, while the offer line gets the trader's name in
            // its color tags.
            Assert.Equal("Discount?", visit.Message.Text);
            visit.Continue();
            Assert.Equal("[FF0000]Rekt:[-] Mop.", visit.Message.Text);
            visit.Continue();
            Assert.False(visit.Message.IsVisible);
            Assert.Equal("You mop.", GameObject.Find("narration").GetComponent<Text>().text);

            // Fade in 1 s, hold 2 s, fade out 1 s, in frames of 0.25 s.
            visit.Frames(15);
            // 15 frames are 3.75 s, short of the 4 s the overlay lasts. So the overlay is still up
            // and no discount has been given yet.
            Assert.NotNull(GameObject.Find("TdcCleanOverlay"));
            Assert.False(visit.Player.Buffs.HasCustomVar("tdcDiscFrac"));
            // The 16th frame reaches 4 s: the overlay is removed, and the 15 percent tier is
            // revealed as 0.15 along with the discount buff.
            visit.Frames(1);
            Assert.Null(GameObject.Find("TdcCleanOverlay"));
            Assert.True(visit.Message.IsVisible);
            Assert.Equal("[FF0000]Rekt:[-] Fifteen.", visit.Message.Text);
            Assert.Equal(0.15f, visit.Player.Buffs.GetCustomVar("tdcDiscFrac"));
            Assert.Contains("buffTdcDiscount", visit.Player.Buffs.ActiveBuffs);

            visit.Continue();
            Assert.Equal("Cut.", visit.Message.Text);
            // Health goes from 5 to 1 and no lower.
            Assert.Equal(1f, stats.Health.Value);
            visit.Continue();
            Assert.Equal("Hungry.", visit.Message.Text);
            // Food of 10, less the loss of 15, stops at 0.
            Assert.Equal(0f, stats.Food.Value);
            visit.Continue();
            Assert.False(visit.Open);
        });
    }

    [Fact]
    public void AFailedVisitClosesWithoutADiscount()
    {
        Game.WithConfig(Config("<SuccessChance>0</SuccessChance>", ""), () =>
        {
            Game.Day(1);
            Visit visit = new Visit(new EntityPlayerLocal(), Game.Trader(2));
            visit.Choose();
            // With a SuccessChance of 0 the fail line comes at once, with the trader's prefix. One
            // Continue then closes the popup with no discount and no buff.
            Assert.Equal("[FF0000]Rekt:[-] No.", visit.Message.Text);
            visit.Continue();
            Assert.False(visit.Open);
            Assert.False(visit.Player.Buffs.HasCustomVar("tdcDiscFrac"));
            Assert.Empty(visit.Player.Buffs.ActiveBuffs);
        });
    }

    [Fact]
    public void VoicesAndTheNarrationPlayTheirSoundsAndShowThePicture()
    {
        string folder = System.AppContext.BaseDirectory;
        // The files go into the test folder, where the mod looks up sound and image paths.
        Directory.CreateDirectory(Path.Combine(folder, "Sounds"));
        Directory.CreateDirectory(Path.Combine(folder, "Images"));
        // yes.wav starts with a RIFF and WAVE header, which passes the stub's check. broom.ogg
        // lacks OggS, so its load fails.
        File.WriteAllText(Path.Combine(folder, "Sounds", "yes.wav"), "RIFF\0\0\0\0WAVEfmt ");
        File.WriteAllText(Path.Combine(folder, "Sounds", "broom.ogg"), "not audio");
        // A minimal PNG header, just enough for the stub's LoadImage to read a size.
        File.WriteAllBytes(Path.Combine(folder, "Images", "shop.png"),
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 200, 0, 0, 0, 100 });
        Game.WithConfig(Config("<SuccessChance>100</SuccessChance><HurtChance>0</HurtChance><HungerThirstChance>0</HungerThirstChance>",
            @"<Narrations><Narration sound='Sounds/broom.ogg' image='Images/shop.png'>You sweep.</Narration></Narrations>
            <Voices><Voice trigger='accept' sound='Sounds/yes.wav' /><Voice trigger='good' sound='trader_cheer' /></Voices>"), () =>
        {
            Game.Day(1);
            // Heard is static and still holds sounds from earlier tests, so only what comes after
            // this count is checked.
            int heard = AudioListener.Heard.Count;
            Visit visit = new Visit(new EntityPlayerLocal(), Game.Trader(2));
            visit.Choose();
            visit.Continue();
            // The second Continue starts the narration, and the failed sound load is printed as a
            // warning that names the file.
            string console = Game.Console(visit.Continue);
            Assert.Contains("Sound load failed", console);
            Assert.Contains("broom.ogg", console);
            // The on-screen size of the picture is set from the size the stub read from the
            // header.
            Assert.Equal(new Vector2(648f, 324f), GameObject.Find("narrationImage").GetComponent<RawImage>().rectTransform.sizeDelta);
            visit.Frames(16);
            // The failed narration sound adds nothing. The accept voice is heard under its file
            // name without the extension, then the good voice under its sound name.
            Assert.Equal(new[] { "yes", "trader_cheer" }, AudioListener.Heard.Skip(heard));
        });
    }
}
