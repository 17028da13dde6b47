using UnityEngine;

// Opens the cleaning popup for the player: the window group named by the action's id in
// dialogs.xml.
public class DialogActionTdcOpenClean : BaseDialogAction
{
    public override void PerformAction(EntityPlayer player)
    {
        LocalPlayerUI localUI = LocalPlayerUI.GetUIForPlayer(player as EntityPlayerLocal);
        if (localUI != null) localUI.windowManager.Open(ID, true);
    }
}
