using System;
using System.IO;

// Plays the game's part for the tests: the mod loaded from the tests' own folder, which the build
// made a mod folder, and a local player talking to traders on a given day.
public static class Game
{
    private static readonly string ConfigFile = Path.Combine(AppContext.BaseDirectory, "Config", "TraderDiscountClean.xml");

    static Game() { ModManager.Load(AppContext.BaseDirectory); }

    public static void Day(int day) => GameManager.Instance.World.SetWorldTime((ulong)(day - 1) * 24000UL);

    public static EntityNPC Trader(int traderNum)
    {
        EntityNPC npc = new EntityNPC();
        if (traderNum != 0) npc.Buffs.SetCustomVar("tdcTraderNum", traderNum);
        return npc;
    }

    // Runs the body with this config in the mod folder, then puts the shipped one back.
    public static void WithConfig(string xml, Action body)
    {
        string shipped = File.ReadAllText(ConfigFile);
        File.WriteAllText(ConfigFile, xml);
        try { body(); }
        finally { File.WriteAllText(ConfigFile, shipped); }
    }

    public static string Console(Action action)
    {
        TextWriter console = System.Console.Out;
        StringWriter captured = new StringWriter();
        System.Console.SetOut(captured);
        try { action(); }
        finally { System.Console.SetOut(console); }
        return captured.ToString();
    }
}

// A player's talk with a trader, and the popup that its response opens.
public class Visit
{
    public readonly EntityPlayerLocal Player;
    private readonly Dialog dialog;
    private readonly LocalPlayerUI ui;

    public Visit(EntityPlayerLocal player, EntityNPC trader)
    {
        Player = player;
        dialog = Dialog.Talk(player, trader);
        ui = LocalPlayerUI.GetUIForPlayer(player);
    }

    public bool Offered => dialog.IsOffered("tdcClean");
    public void Choose() => dialog.Choose("tdcClean");
    public bool Open => ui.windowManager.IsWindowOpen("tdcCleanPopup");
    public void Close() => ui.windowManager.Close("tdcCleanPopup");
    public XUiV_Label Message => (XUiV_Label)ui.windowManager.GetWindow("tdcCleanPopup").GetChildById("message").ViewComponent;
    public void Continue() => ((XUiC_SimpleButton)ui.windowManager.GetWindow("tdcCleanPopup").GetChildById("btnContinue")).Press();

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++) ui.windowManager.Update(0.25f);
    }
}
