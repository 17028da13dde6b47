using UnityEngine;

// Sets the per-player custom var `tdcCurTraderNum` from the NPC the player is currently
// talking to. The number is read from the trader's own var (`tdcTraderNum`), if present.
public class DialogActionTdcSetTrader : BaseDialogAction
{
    public override void PerformAction(EntityPlayer player)
    {
        if (player == null) return;

        int num = 0;
        // The cast yields null for non-local players; the null check on localUI covers that case.
        LocalPlayerUI localUI = LocalPlayerUI.GetUIForPlayer(player as EntityPlayerLocal);
        if (localUI != null && localUI.xui != null && localUI.xui.Dialog != null)
        {
            EntityAlive npc = localUI.xui.Dialog.Respondent;
            if (npc != null && npc.Buffs.HasCustomVar("tdcTraderNum"))
                num = (int)npc.Buffs.GetCustomVar("tdcTraderNum");
        }

        // Always written, so a trader without tdcTraderNum resets the current trader to 0.
        player.Buffs.SetCustomVar("tdcCurTraderNum", num);
    }
}
