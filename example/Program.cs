// Plays the game's part for one visit: a male local player talks to a trader on day 1, in the mod
// folder that the build made.   dotnet run --project example -- [tdcTraderNum] [seed]
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

int traderNum = args.Length > 0 ? int.Parse(args[0]) : 0;
// A seed makes the visit's random rolls repeatable from run to run.
if (args.Length > 1) UnityEngine.Random.InitState(int.Parse(args[1]));
ModManager.Load(AppContext.BaseDirectory);
EntityPlayerLocal player = new EntityPlayerLocal { IsMale = true };
EntityNPC trader = new EntityNPC();
// Trader number 0 leaves the NPC without tdcTraderNum. The tests treat such an NPC as a trader
// with a daily gate of its own.
if (traderNum != 0) trader.Buffs.SetCustomVar("tdcTraderNum", traderNum);
GUIWindowManager windows = LocalPlayerUI.GetUIForPlayer(player).windowManager;

bool Offered(int day)
{
    // Day 1 maps to world time 0 and day 2 to 24000, the start of each day on the stub's
    // 24000-per-day clock.
    GameManager.Instance.World.SetWorldTime((ulong)(day - 1) * 24000UL);
    // Each check starts a new Dialog, which also becomes the player's current one in the XUi, and
    // runs the response's requirements from dialogs.xml.
    bool offered = Dialog.Talk(player, trader).IsOffered("tdcClean");
    Console.WriteLine($"Day {day}: the cleaning response is {(offered ? "offered" : "not offered")}.");
    return offered;
}

// The index into AudioListener.Heard is kept across calls, so each sound is printed once, in the
// order it started.
int heard = 0;
void NewSounds()
{
    for (; heard < AudioListener.Heard.Count; heard++) Console.WriteLine("  sound: " + AudioListener.Heard[heard]);
}

if (Offered(1))
{
    Dialog.Talk(player, trader).Choose("tdcClean");
    XUiController window = windows.GetWindow("tdcCleanPopup");
    XUiV_Label message = (XUiV_Label)window.GetChildById("message").ViewComponent;
    XUiC_SimpleButton button = (XUiC_SimpleButton)window.GetChildById("btnContinue");
    bool overlaySeen = false;
    float seconds = 0f;
    // Each pass either answers a shown message or advances the open windows by one quarter-second
    // frame, until the popup group closes.
    while (windows.IsWindowOpen("tdcCleanPopup"))
    {
        NewSounds();
        if (message.IsVisible)
        {
            Console.WriteLine("Message: " + message.Text);
            // The loop checks again without spending a frame, since a press can show the next
            // message or close the popup.
            button.Press();
            continue;
        }
        GameObject narration = GameObject.Find("narration");
        // The overlay's text and picture size are printed only the first time the overlay is
        // found.
        if (narration != null && !overlaySeen)
        {
            overlaySeen = true;
            Console.WriteLine("Overlay: " + narration.GetComponent<Text>().text);
            GameObject picture = GameObject.Find("narrationImage");
            if (picture != null) Console.WriteLine("  picture: " + picture.GetComponent<RawImage>().rectTransform.sizeDelta);
        }
        windows.Update(0.25f);
        seconds += 0.25f;
        // This prints after every frame in which no object named TdcCleanOverlay exists, with the
        // seconds counted so far.
        if (GameObject.Find("TdcCleanOverlay") == null) Console.WriteLine($"  the overlay ends after {seconds} s");
    }
    NewSounds();
    Console.WriteLine("Closed.");
}

EntityBuffs buffs = player.Buffs;
Console.WriteLine("tdcCurTraderNum = " + buffs.GetCustomVar("tdcCurTraderNum"));
// Prints each per-day cvar the visit left on the player, whatever suffix follows tdcLastDay.
foreach (var cvar in buffs.CVars.Where(c => c.Key.StartsWith("tdcLastDay"))) Console.WriteLine($"{cvar.Key} = {cvar.Value}");
Console.WriteLine("tdcDiscFrac = " + (buffs.HasCustomVar("tdcDiscFrac") ? buffs.GetCustomVar("tdcDiscFrac").ToString() : "unset"));
Console.WriteLine("Buffs: " + (buffs.ActiveBuffs.Count > 0 ? string.Join(", ", buffs.ActiveBuffs) : "none"));
EntityStats stats = player.Stats;
Console.WriteLine($"Health {stats.Health.Value}, food {stats.Food.Value}, water {stats.Water.Value}");
// After the visit, the same trader is asked again on day 1 and then on day 2, to show the daily
// gate.
Offered(1);
Offered(2);
