// Stand-in for the game's XUi: a player's UI and a window manager that builds a window group from
// the mod's Config/XUi/xui.xml and windows.xml and runs its controllers. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class XUi
{
    public LocalPlayerUI playerUI;
    public Dialog Dialog;
}

public class LocalPlayerUI
{
    private static readonly Dictionary<EntityPlayerLocal, LocalPlayerUI> uis = new Dictionary<EntityPlayerLocal, LocalPlayerUI>();
    public EntityPlayerLocal entityPlayer;
    public XUi xui;
    public GUIWindowManager windowManager;

    public static LocalPlayerUI GetUIForPlayer(EntityPlayerLocal player)
    {
        if (player == null) return null;
        if (!uis.TryGetValue(player, out LocalPlayerUI ui))
        {
            ui = uis[player] = new LocalPlayerUI { entityPlayer = player };
            ui.xui = new XUi { playerUI = ui };
            ui.windowManager = new GUIWindowManager(ui.xui);
        }
        return ui;
    }
}

public class GUIWindowManager
{
    private readonly XUi xui;
    private readonly Dictionary<string, List<XUiController>> built = new Dictionary<string, List<XUiController>>();
    private readonly Dictionary<string, List<XUiController>> open = new Dictionary<string, List<XUiController>>();
    public GUIWindowManager(XUi xui) { this.xui = xui; }

    // A group is built and initialised at its first opening, then opened.
    public void Open(string _windowGroupName, bool _bModal)
    {
        if (open.ContainsKey(_windowGroupName)) return;
        if (!built.TryGetValue(_windowGroupName, out List<XUiController> windows))
        {
            XUiWindowGroup group = new XUiWindowGroup { Id = _windowGroupName };
            IEnumerable<XElement> definitions = ModManager.Config("XUi/windows.xml").Descendants("window");
            windows = built[_windowGroupName] = ModManager.Config("XUi/xui.xml").Descendants("window_group")
                .Single(g => (string)g.Attribute("name") == _windowGroupName).Elements("window")
                .Select(w => Build(definitions.Single(d => (string)d.Attribute("name") == (string)w.Attribute("name")), group)).ToList();
            windows.ForEach(w => w.Init());
        }
        open[_windowGroupName] = windows;
        windows.ForEach(w => w.OnOpen());
    }

    public void Close(string _windowGroupName)
    {
        if (!open.TryGetValue(_windowGroupName, out List<XUiController> windows)) return;
        open.Remove(_windowGroupName);
        windows.ForEach(w => w.OnClose());
    }

    public bool IsWindowOpen(string _windowGroupName) => open.ContainsKey(_windowGroupName);

    // One frame of the game for the open windows.
    public void Update(float _dt) => open.Values.SelectMany(ws => ws).ToList().ForEach(w => w.Update(_dt));

    // The window of that name, once its group has been built.
    public XUiController GetWindow(string name) => built.Values.SelectMany(ws => ws).FirstOrDefault(w => w.ViewComponent.ID == name);

    // A controller for each element: the class that controller= names, else the one of its kind.
    private XUiController Build(XElement el, XUiWindowGroup group)
    {
        string controller = (string)el.Attribute("controller");
        XUiController c = controller != null ? (XUiController)ModManager.Create(controller)
            : el.Name == "simplebutton" ? new XUiC_SimpleButton() : new XUiController();
        c.xui = xui;
        c.windowGroup = group;
        c.ViewComponent = el.Name == "label" ? new XUiV_Label() : new XUiView();
        c.ViewComponent.ID = (string)el.Attribute("name") ?? "";
        foreach (XElement child in el.Elements()) c.Children.Add(Build(child, group));
        return c;
    }
}

public class XUiWindowGroup { public string Id; }
public class XUiView { public string ID; public bool IsVisible = true; }
public class XUiV_Label : XUiView { public string Text = ""; }

public class XUiController
{
    public XUi xui;
    public XUiWindowGroup windowGroup;
    public XUiView ViewComponent;
    public readonly List<XUiController> Children = new List<XUiController>();

    public virtual void Init() => Children.ForEach(c => c.Init());
    public virtual void OnOpen() => Children.ForEach(c => c.OnOpen());
    public virtual void OnClose() => Children.ForEach(c => c.OnClose());
    public virtual void Update(float _dt) => Children.ForEach(c => c.Update(_dt));

    // A descendant by its name in the window's XML.
    public XUiController GetChildById(string _id)
    {
        foreach (XUiController child in Children)
        {
            XUiController found = child.ViewComponent.ID == _id ? child : child.GetChildById(_id);
            if (found != null) return found;
        }
        return null;
    }
}

public delegate void XUiEvent_OnPressEventHandler(XUiController _sender, int _mouseButton);

public class XUiC_SimpleButton : XUiController
{
    public event XUiEvent_OnPressEventHandler OnPressed;

    // A click of the player's; a hidden button can't be clicked.
    public void Press()
    {
        if (ViewComponent.IsVisible) OnPressed?.Invoke(this, 0);
    }
}
