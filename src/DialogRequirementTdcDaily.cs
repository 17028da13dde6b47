using UnityEngine;

// Daily attempt gate, per trader. Each trader's last-attempt day is stored on the player,
// keyed by the trader's tdcTraderNum var; the gate opens again on any new in-game day.
public class DialogRequirementTdcDaily : BaseDialogRequirement
{
    public override bool CheckRequirement(EntityPlayer player, EntityNPC talkingTo)
    {
        // A missing player passes the gate rather than blocking the dialog.
        if (player == null) return true;

        int num = 0;
        if (talkingTo != null && talkingTo.Buffs.HasCustomVar("tdcTraderNum"))
            num = (int)talkingTo.Buffs.GetCustomVar("tdcTraderNum");

        int curDay = GameUtils.WorldTimeToDays(GameManager.Instance.World.GetWorldTime());

        // NPCs without tdcTraderNum share key "tdcLastDay0" and thus one daily attempt.
        string key = "tdcLastDay" + num;
        // With no recorded day, the first attempt always passes.
        if (!player.Buffs.HasCustomVar(key)) return true;

        int lastDay = (int)player.Buffs.GetCustomVar(key);
        // Any different day reopens the gate, including an earlier one.
        return lastDay != curDay;
    }
}
