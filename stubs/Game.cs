// Stand-in for the game's own managed assembly: entities, world time, the loading of a mod and
// the trader's dialog, only so far as the mod calls them or a run needs them to play the game's
// part. The game's real systems are not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;

public class EntityBuffs
{
    public readonly Dictionary<string, float> CVars = new Dictionary<string, float>();
    public readonly List<string> ActiveBuffs = new List<string>();
    public bool HasCustomVar(string name) => CVars.ContainsKey(name);
    public float GetCustomVar(string name) => CVars.TryGetValue(name, out float value) ? value : 0f;
    public void SetCustomVar(string name, float value, bool netSync = true) => CVars[name] = value;
    public void AddBuff(string name, int instigatorId, bool netSync, bool fromElement, float duration)
    {
        if (!ActiveBuffs.Contains(name)) ActiveBuffs.Add(name);
    }
}

public class Stat { public float Value = 100f, ModifiedMax = 100f; }
public class EntityStats { public Stat Health = new Stat(), Food = new Stat(), Water = new Stat(); }

public class EntityAlive
{
    public EntityBuffs Buffs = new EntityBuffs();
    public EntityStats Stats = new EntityStats();
}

public class EntityPlayer : EntityAlive
{
    public bool IsMale;
    public void PlayOneShot(string clipName) => AudioListener.Heard.Add(clipName);
}

public class EntityPlayerLocal : EntityPlayer { }
public class EntityNPC : EntityAlive { }

public class GameManager
{
    public static GameManager Instance = new GameManager();
    public World World = new World();
}

public class World
{
    private ulong worldTime;
    public ulong GetWorldTime() => worldTime;
    public void SetWorldTime(ulong time) => worldTime = time;
}

public static class GameUtils
{
    // 24000 a day; day 1 starts at time 0.
    public static int WorldTimeToDays(ulong worldTime) => (int)(worldTime / 24000UL) + 1;
}

// Loads a mod from its folder, as the game does at its start: the DLL that ModInfo.xml names,
// and the mod's Config files.
public static class ModManager
{
    public static string Folder;
    private static Assembly assembly;

    public static void Load(string folder)
    {
        string name = XDocument.Load(Path.Combine(folder, "ModInfo.xml")).Root.Element("Name").Attribute("value").Value;
        assembly = Assembly.LoadFrom(Path.Combine(folder, name + ".dll"));
        Folder = folder;
    }

    public static XDocument Config(string file) => XDocument.Load(Path.Combine(Folder, "Config", file));

    // An instance of the class of that name, from the mod or else from the game.
    public static object Create(string typeName)
        => Activator.CreateInstance(assembly.GetType(typeName) ?? typeof(ModManager).Assembly.GetType(typeName, true));
}

public abstract class BaseDialogAction
{
    public string ID = "";
    public abstract void PerformAction(EntityPlayer player);
}

public abstract class BaseDialogRequirement
{
    public string ID = "";
    public abstract bool CheckRequirement(EntityPlayer player, EntityNPC talkingTo);
}

// A player's talk with an NPC, with the responses that the mod's Config/dialogs.xml adds.
public class Dialog
{
    public EntityNPC Respondent;
    private EntityPlayerLocal player;

    public static Dialog Talk(EntityPlayerLocal player, EntityNPC npc)
    {
        Dialog dialog = new Dialog { player = player, Respondent = npc };
        LocalPlayerUI.GetUIForPlayer(player).xui.Dialog = dialog;
        return dialog;
    }

    // A response is offered when each of its requirements passes.
    public bool IsOffered(string responseId)
        => Response(responseId).Elements("requirement").All(r => Create<BaseDialogRequirement>("DialogRequirement", r).CheckRequirement(player, Respondent));

    // Choosing a response runs its actions in order.
    public void Choose(string responseId)
    {
        foreach (XElement a in Response(responseId).Elements("action")) Create<BaseDialogAction>("DialogAction", a).PerformAction(player);
    }

    private static XElement Response(string id)
        => ModManager.Config("dialogs.xml").Descendants("response").Single(r => (string)r.Attribute("id") == id);

    private static T Create<T>(string prefix, XElement el)
    {
        object part = ModManager.Create(prefix + (string)el.Attribute("type"));
        part.GetType().GetField("ID").SetValue(part, (string)el.Attribute("id") ?? "");
        return (T)part;
    }
}
