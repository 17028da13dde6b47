/*
 * Runs one trader discount attempt as a small phase machine, advanced by the Continue button and
 * by per-frame Update. OnOpen loads config, resolves the trader from a player cvar and stamps the
 * visit day. It then either rolls a failure (phase -1) or picks every line, narration, tier and
 * reveal up front (phase 0). Continue presses move from ask to offer to a full-screen narration
 * overlay (phase 2). The overlay's fade timeline in Update ends by applying the discount buff and
 * showing the reveal (phase 3), and later presses roll aftermath effects and page through their
 * lines (phase 4) before closing. The controller owns the overlay, texture and audio objects and
 * destroys them on close; TdcAudio loads sound files through UnityWebRequest and plays them on its
 * own AudioSource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

// Trader discount — clean mode.
// Sequence: ask -> offer -> narration overlay (with pre-cleaning time) -> reveal the
// real discount in a message box, applying/saving the cvar -> aftermath effects.
// The narration is ALWAYS shown even when sound/image files are blank.
public class XUiC_TdcCleanPopup : XUiController
{
    /// <summary>
    /// Single dialogue label reused by every phase; when the layout lacks it, every text update is
    /// skipped.
    /// </summary>
    private XUiV_Label messageLabel;
    private XUiC_SimpleButton continueButton;

    /// <summary>
    /// -1 failed attempt, 0 ask shown, 1 offer shown, 2 overlay running, 3 reveal shown, 4 paging
    /// aftermath lines; Update acts only in phase 2.
    /// </summary>
    private int phase;
    /// <summary>
    /// Set in OnOpen before any pick, because the gender filters in PickLine and PickNarration read
    /// it.
    /// </summary>
    private bool male;
    private TdcTrader trader;
    private string askLine = "";
    private string offerLine = "";
    private string narrationText = "";
    private string narrationSoundPath = "";
    private string narrationImagePath = "";
    private string revealLine = "";
    private string failLine = "";
    /// <summary>
    /// Whole percent taken from the trader's tier list; 0 means no cvar or buff is applied.
    /// </summary>
    private int discountPercent;
    /// <summary>
    /// Seconds since the overlay started, reset to 0 when phase 2 begins.
    /// </summary>
    private float phaseTime;

    private GameObject overlayGo;
    private Image overlayImage;
    private Text overlayText;
    private RawImage overlayRawImage;
    /// <summary>
    /// Created by LoadTexture and destroyed separately in CleanupOverlay, since destroying the
    /// overlay GameObject does not free a texture made in code.
    /// </summary>
    private Texture2D overlayTexture;
    /// <summary>
    /// Narration audio object; it is left alone by CleanupOverlay, so the sound can outlast the
    /// fade and stops only in CloseAll or OnClose.
    /// </summary>
    private GameObject audioGo;
    /// <summary>
    /// Latest trader voice; PlayVoice destroys the previous one before creating another, so at most
    /// one exists.
    /// </summary>
    private GameObject voiceGo;

    /// <summary>
    /// Lines produced by ApplyAftermath, shown one per Continue press; cleared in OnOpen so a
    /// reopened window starts empty.
    /// </summary>
    private readonly Queue<string> aftermath = new Queue<string>();
    private string modDir = "";
    /// <summary>
    /// Seconds for each of the fade in and fade out.
    /// </summary>
    private const float FadeTime = 1f;

    /// <summary>
    /// Binds the label and hooks Continue to OnContinue; if "content" is missing, nothing is bound.
    /// </summary>
    public override void Init()
    {
        base.Init();
        XUiController content = GetChildById("content");
        if (content == null) return;
        XUiController msg = content.GetChildById("message");
        if (msg != null) messageLabel = msg.ViewComponent as XUiV_Label;
        XUiController btn = content.GetChildById("btnContinue");
        if (btn != null)
        {
            continueButton = btn as XUiC_SimpleButton;
            if (continueButton != null)
                continueButton.OnPressed += OnContinue;
        }
    }

    public override void OnOpen()
    {
        base.OnOpen();
        EntityPlayer player = xui.playerUI.entityPlayer;
        // Without a player, nothing is prepared and the label keeps its previous text.
        if (player == null) return;
        // Sound and image paths from config are resolved under this folder; an empty fallback
        // makes them relative to the working directory.
        try { modDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        catch { modDir = ""; }
        // Loaded before any TdcConfig value or trader lookup below is read.
        TdcConfig.Load(modDir);
        male = player.IsMale;

        // Trader numbers start at 1, so a missing cvar means trader 1, and a non-positive one shows
        // trader 1's content but keeps its own number for the day stamp, the key the gate reads.
        int num = 1;
        if (player.Buffs.HasCustomVar("tdcCurTraderNum")) num = (int)player.Buffs.GetCustomVar("tdcCurTraderNum");
        trader = PickTrader(num > 0 ? num : 1);
        // Stamp the current day as this trader's last visit.
        int day = GameUtils.WorldTimeToDays(GameManager.Instance.World.GetWorldTime());
        // Example: opening trader 3 on day 12 sets tdcLastDay3 to 12.
        player.Buffs.SetCustomVar("tdcLastDay" + num, day, true);
        aftermath.Clear();
        // The label and button may still be hidden from an overlay that was interrupted, so they
        // are shown again.
        SetXuiVisible(true);

        // Bad luck: the attempt fails before any discount is revealed -> no discount.
        if (UnityEngine.Random.Range(0, 100) >= TdcConfig.SuccessChance)
        {
            // Range(0, 100) yields 0..99, so a SuccessChance of 70 succeeds on rolls 0..69,
            // exactly 70 percent. Nothing else is picked on failure, and the next Continue only
            // closes.
            phase = -1;
            failLine = PickLine(TdcConfig.FailLines);
            if (messageLabel != null) messageLabel.Text = Speaker(failLine);
            PlayVoice("refuse");
            return;
        }

        // Everything shown later is fixed now, so the reveal text matches the rolled tier and the
        // narration's text, sound and image belong together.
        discountPercent = PickTier(trader);
        askLine = PickLine(trader.AskLines);
        offerLine = PickLine(trader.OfferLines);
        TdcNarration narr = PickNarration(trader.Narrations);
        narrationText = narr != null ? narr.Text : "";
        // Config paths use '/' and are converted to the platform separator. A blank Sound or Image
        // leaves the path empty, which PlayNarrationSound and LoadTexture treat as nothing to play
        // or show.
        narrationSoundPath = (narr != null && !string.IsNullOrEmpty(narr.Sound))
            ? Path.Combine(modDir, narr.Sound.Replace('/', Path.DirectorySeparatorChar)) : "";
        narrationImagePath = (narr != null && !string.IsNullOrEmpty(narr.Image))
            ? Path.Combine(modDir, narr.Image.Replace('/', Path.DirectorySeparatorChar)) : "";
        revealLine = PickReveal(trader, discountPercent);

        phase = 0;
        // The ask line is shown without the speaker prefix that later trader lines get from
        // Speaker.
        if (messageLabel != null) messageLabel.Text = askLine;
    }

    /// <summary>
    /// Each press advances one phase. Phase 2 has no branch because the button is hidden during the
    /// overlay, and any phase not listed closes the window.
    /// </summary>
    private void OnContinue(XUiController _sender, int _mouseButton)
    {
        if (phase == -1)
        {
            CloseAll();
        }
        else if (phase == 0)
        {
            phase = 1;
            if (messageLabel != null) messageLabel.Text = Speaker(offerLine);
            PlayVoice("accept");
        }
        else if (phase == 1)
        {
            phase = 2;
            phaseTime = 0f;
            // The dialogue is hidden while the overlay plays; Update shows it again once the fade
            // out ends.
            SetXuiVisible(false);
            CreateOverlay();
            PlayNarrationSound();
        }
        else if (phase == 3)
        {
            // Aftermath is rolled once, on leaving the reveal. With no lines the window closes at
            // once; otherwise the first line shows here and the rest in phase 4.
            ApplyAftermath();
            if (aftermath.Count > 0)
            {
                phase = 4;
                if (messageLabel != null) messageLabel.Text = aftermath.Dequeue();
            }
            else CloseAll();
        }
        else if (phase == 4)
        {
            if (aftermath.Count > 0)
            {
                if (messageLabel != null) messageLabel.Text = aftermath.Dequeue();
            }
            else CloseAll();
        }
        else CloseAll();
    }

    /// <summary>
    /// Drives the overlay timeline. Example with CleaningSeconds 5: black fades in over 0..1 s,
    /// holds from 1 to 6 s, fades out from 6 to 7 s, and the reveal appears at 7 s.
    /// </summary>
    public override void Update(float _dt)
    {
        base.Update(_dt);
        if (phase != 2) return;
        phaseTime += _dt;
        float hold = TdcConfig.CleaningSeconds;
        float fadeInEnd = FadeTime;
        float holdEnd = fadeInEnd + hold;
        float fadeOutEnd = holdEnd + FadeTime;

        float blackAlpha;
        if (phaseTime < fadeInEnd) blackAlpha = phaseTime / FadeTime;
        else if (phaseTime < holdEnd) blackAlpha = 1f;
        else blackAlpha = 1f - Mathf.Clamp01((phaseTime - holdEnd) / FadeTime);

        if (overlayImage != null) overlayImage.color = new Color(0f, 0f, 0f, blackAlpha);
        bool beforeFadeOut = phaseTime < holdEnd;
        // Text and image fade in with the black during the first second, stay opaque through the
        // hold, then follow the black out; at 6.5 s in the example, all three are at 0.5.
        float contentAlpha = beforeFadeOut ? Mathf.Clamp01(phaseTime / FadeTime) : blackAlpha;
        if (overlayText != null) overlayText.color = new Color(1f, 1f, 1f, contentAlpha);
        if (overlayRawImage != null) overlayRawImage.color = new Color(1f, 1f, 1f, contentAlpha);

        // Runs once, because setting phase to 3 below makes later Update calls return early.
        if (phaseTime >= fadeOutEnd)
        {
            CleanupOverlay();
            EntityPlayer player = xui.playerUI.entityPlayer;
            if (player != null && discountPercent > 0)
            {
                // Stored as a fraction for the buff, so 15 percent becomes 0.15.
                player.Buffs.SetCustomVar("tdcDiscFrac", discountPercent / 100f, true);
                player.Buffs.AddBuff("buffTdcDiscount", -1, true, false, -1f);
            }
            phase = 3;
            SetXuiVisible(true);
            // Continue on the SAME main (dialogue) box — no second box.
            if (messageLabel != null) messageLabel.Text = Speaker(revealLine);
            // Example: 15 gives "good", 5 gives "mid", and 0 or below gives "bad".
            string trigger = discountPercent >= 10 ? "good" : (discountPercent > 0 ? "mid" : "bad");
            PlayVoice(trigger);
        }
    }

    /// <summary>
    /// Makes two independent rolls, injury and hunger/thirst, each followed by a coin flip between
    /// its two effects. Zero, one or two lines can be queued.
    /// </summary>
    private void ApplyAftermath()
    {
        EntityPlayer player = xui.playerUI.entityPlayer;
        if (player == null) return;
        if (UnityEngine.Random.Range(0, 100) < TdcConfig.HurtChance)
        {
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                // One is added to the maximum because the integer Range excludes its upper bound.
                // With min 10 and max 20 the pick is 10..20, and 15 percent of a 150 maximum deals
                // 22.5 damage.
                int pct = UnityEngine.Random.Range(TdcConfig.HurtHealthPercentMin, TdcConfig.HurtHealthPercentMax + 1);
                float dmg = player.Stats.Health.ModifiedMax * (pct / 100f);
                // Floored at 1, so this damage never kills.
                player.Stats.Health.Value = Mathf.Max(1f, player.Stats.Health.Value - dmg);
                aftermath.Enqueue(PickLine(TdcConfig.InjuryLines));
            }
            else
            {
                player.Buffs.AddBuff("buffInjuryStunned01", -1, true, false, -1f);
                aftermath.Enqueue(PickLine(TdcConfig.StunLines));
            }
        }
        if (UnityEngine.Random.Range(0, 100) < TdcConfig.HungerThirstChance)
        {
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                // Food and water are floored at 0.
                player.Stats.Food.Value = Mathf.Max(0f, player.Stats.Food.Value - TdcConfig.HungerThirstAmount);
                aftermath.Enqueue(PickLine(TdcConfig.HungerLines));
            }
            else
            {
                player.Stats.Water.Value = Mathf.Max(0f, player.Stats.Water.Value - TdcConfig.HungerThirstAmount);
                aftermath.Enqueue(PickLine(TdcConfig.ThirstLines));
            }
        }
    }

    /// <summary>
    /// An unknown number falls back to the first trader in dictionary enumeration. With no traders
    /// configured it returns an empty TdcTrader, whose empty lists give empty lines and a 0 tier.
    /// </summary>
    private TdcTrader PickTrader(int num)
    {
        if (TdcConfig.Traders.ContainsKey(num)) return TdcConfig.Traders[num];
        foreach (KeyValuePair<int, TdcTrader> kv in TdcConfig.Traders) return kv.Value;
        return new TdcTrader();
    }

    /// <summary>
    /// Uniform over entries, so duplicates add weight: [5, 5, 10] gives 5 two times in three.
    /// </summary>
    private int PickTier(TdcTrader tr)
    {
        if (tr.TierPercents.Count == 0) return 0;
        return tr.TierPercents[UnityEngine.Random.Range(0, tr.TierPercents.Count)];
    }

    /// <summary>
    /// A percent with no reveal entry, such as 20, yields "20 percent off."; an entry whose list is
    /// empty yields an empty line through PickLine.
    /// </summary>
    private string PickReveal(TdcTrader tr, int percent)
    {
        List<TdcLine> list;
        if (tr.Reveals.TryGetValue(percent, out list)) return PickLine(list);
        return percent + " percent off.";
    }

    /// <summary>
    /// Keeps lines whose Gender is empty or equals the player's and picks one uniformly. If none
    /// match, it uses the first line regardless of gender; a null or empty list gives an empty
    /// string.
    /// </summary>
    private string PickLine(List<TdcLine> list)
    {
        if (list == null || list.Count == 0) return "";
        List<string> filtered = new List<string>();
        string playerGender = male ? "male" : "female";
        for (int i = 0; i < list.Count; i++)
        {
            string g = list[i].Gender;
            if (g.Length == 0 || g == playerGender) filtered.Add(list[i].Text);
        }
        if (filtered.Count == 0) return list[0].Text;
        return filtered[UnityEngine.Random.Range(0, filtered.Count)];
    }

    /// <summary>
    /// Same filter and fallback as PickLine, but it returns the whole narration so its sound and
    /// image stay with its text; an empty list gives null.
    /// </summary>
    private TdcNarration PickNarration(List<TdcNarration> list)
    {
        if (list == null || list.Count == 0) return null;
        List<TdcNarration> filtered = new List<TdcNarration>();
        string playerGender = male ? "male" : "female";
        for (int i = 0; i < list.Count; i++)
        {
            string g = list[i].Gender;
            if (g.Length == 0 || g == playerGender) filtered.Add(list[i]);
        }
        if (filtered.Count == 0) return list[0];
        return filtered[UnityEngine.Random.Range(0, filtered.Count)];
    }

    /// <summary>
    /// Adds the trader's name in the trader's colour using colour tag markup. With Color FFD200 and
    /// Name "Trader", "hi" becomes "[FFD200]Trader:[-] hi"; a blank name leaves the line unchanged.
    /// </summary>
    private string Speaker(string line)
    {
        if (trader == null || string.IsNullOrEmpty(trader.Name)) return line;
        return "[" + trader.Color + "]" + trader.Name + ":[-] " + line;
    }

    private void SetXuiVisible(bool visible)
    {
        if (messageLabel != null) messageLabel.IsVisible = visible;
        if (continueButton != null) continueButton.ViewComponent.IsVisible = visible;
    }

    /// <summary>
    /// A value containing a slash or backslash, or ending in .wav, .ogg or .mp3, is treated as a
    /// file under modDir and played by a new TdcAudio object. Any other value goes to the player's
    /// PlayOneShot as a game sound name, and a missing trigger or an empty list plays nothing.
    /// </summary>
    private void PlayVoice(string trigger)
    {
        if (trader == null || trader.Voices == null) return;
        List<string> paths;
        if (!trader.Voices.TryGetValue(trigger, out paths) || paths.Count == 0) return;
        string rel = paths[UnityEngine.Random.Range(0, paths.Count)];
        if (string.IsNullOrEmpty(rel)) return;
        string low = rel.ToLowerInvariant();
        bool looksFile = rel.Contains("/") || rel.Contains("\\") || low.EndsWith(".wav") || low.EndsWith(".ogg") || low.EndsWith(".mp3");
        if (looksFile)
        {
            string abs = Path.Combine(modDir, rel.Replace('/', Path.DirectorySeparatorChar));
            if (voiceGo != null) UnityEngine.Object.Destroy(voiceGo);
            voiceGo = new GameObject("TdcVoice");
            TdcAudio va = voiceGo.AddComponent<TdcAudio>();
            va.PlayFile(abs);
        }
        else
        {
            EntityPlayer player = xui.playerUI.entityPlayer;
            if (player != null) player.PlayOneShot(rel);
        }
    }

    private void PlayNarrationSound()
    {
        if (string.IsNullOrEmpty(narrationSoundPath)) return;
        audioGo = new GameObject("TdcCleanAudio");
        TdcAudio ta = audioGo.AddComponent<TdcAudio>();
        ta.PlayFile(narrationSoundPath);
    }

    /// <summary>
    /// Builds a separate screen-space canvas drawn above other canvases (sorting order 5000). It
    /// holds a full-screen black image, a text box, and, only when the image loads, a picture. All
    /// of them start transparent, and Update drives their alpha.
    /// </summary>
    private void CreateOverlay()
    {
        overlayGo = new GameObject("TdcCleanOverlay");
        Canvas canvas = overlayGo.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.sortingOrder = 5000;
        overlayGo.AddComponent<CanvasScaler>();

        GameObject blackGo = new GameObject("black");
        blackGo.transform.SetParent(overlayGo.transform, false);
        overlayImage = blackGo.AddComponent<Image>();
        overlayImage.color = new Color(0f, 0f, 0f, 0f);
        RectTransform brt = overlayImage.rectTransform;
        brt.anchorMin = Vector2.zero; brt.anchorMax = Vector2.one;
        brt.offsetMin = Vector2.zero; brt.offsetMax = Vector2.zero;

        GameObject textGo = new GameObject("narration");
        textGo.transform.SetParent(overlayGo.transform, false);
        overlayText = textGo.AddComponent<Text>();
        overlayText.font = FindFont();
        overlayText.text = narrationText;
        overlayText.alignment = TextAnchor.MiddleCenter;
        overlayText.horizontalOverflow = HorizontalWrapMode.Wrap;
        overlayText.verticalOverflow = VerticalWrapMode.Overflow;
        overlayText.fontSize = 42;
        overlayText.color = new Color(1f, 1f, 1f, 0f);
        RectTransform trt = overlayText.rectTransform;
        // Spans 15..85 percent of the width and 16..40 percent of the height, which puts the text
        // below the raised image.
        trt.anchorMin = new Vector2(0.15f, 0.16f); trt.anchorMax = new Vector2(0.85f, 0.40f);
        trt.offsetMin = Vector2.zero; trt.offsetMax = Vector2.zero;

        overlayTexture = LoadTexture(narrationImagePath);
        if (overlayTexture != null)
        {
            GameObject imgGo = new GameObject("narrationImage");
            imgGo.transform.SetParent(overlayGo.transform, false);
            overlayRawImage = imgGo.AddComponent<RawImage>();
            overlayRawImage.texture = overlayTexture;
            overlayRawImage.color = new Color(1f, 1f, 1f, 0f);
            RectTransform irt = overlayRawImage.rectTransform;
            irt.anchorMin = new Vector2(0.5f, 0.5f); irt.anchorMax = new Vector2(0.5f, 0.5f);
            irt.pivot = new Vector2(0.5f, 0.5f);
            float h = Screen.height * 0.30f;
            // Width follows the texture's aspect ratio. On a 1080-pixel-high screen the image is
            // 324 high, a 400x200 texture makes it 648 wide, and it sits 140.4 pixels above the
            // centre.
            float aspect = overlayTexture.height > 0 ? (float)overlayTexture.width / overlayTexture.height : 1f;
            irt.sizeDelta = new Vector2(h * aspect, h);
            irt.anchoredPosition = new Vector2(0f, Screen.height * 0.13f);
        }
    }

    private Texture2D LoadTexture(string path)
    {
        try
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            byte[] bytes = File.ReadAllBytes(path);
            // LoadImage replaces the 2x2 size with the decoded dimensions. A failed decode
            // destroys the texture, and missing files and read errors also return null.
            Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            if (tex.LoadImage(bytes)) return tex;
            UnityEngine.Object.Destroy(tex);
            return null;
        }
        catch { return null; }
    }

    /// <summary>
    /// Tries the two built-in font names in turn, then any loaded Font; it may still return null.
    /// </summary>
    private Font FindFont()
    {
        Font f = null;
        try { f = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf"); } catch { }
        if (f == null) { try { f = Resources.GetBuiltinResource<Font>("Arial.ttf"); } catch { } }
        if (f == null) { Font[] all = Resources.FindObjectsOfTypeAll<Font>(); if (all != null && all.Length > 0) f = all[0]; }
        return f;
    }

    private void CleanupOverlay()
    {
        // Fields are nulled so a second call from CloseAll and then OnClose does nothing.
        if (overlayGo != null) { UnityEngine.Object.Destroy(overlayGo); overlayGo = null; overlayImage = null; overlayText = null; overlayRawImage = null; }
        if (overlayTexture != null) { UnityEngine.Object.Destroy(overlayTexture); overlayTexture = null; }
    }

    /// <summary>
    /// Releases the same objects as OnClose before asking the window manager to close this group.
    /// </summary>
    private void CloseAll()
    {
        CleanupOverlay();
        if (audioGo != null) { UnityEngine.Object.Destroy(audioGo); audioGo = null; }
        if (voiceGo != null) { UnityEngine.Object.Destroy(voiceGo); voiceGo = null; }
        xui.playerUI.windowManager.Close(windowGroup.Id);
    }

    public override void OnClose()
    {
        CleanupOverlay();
        if (audioGo != null) { UnityEngine.Object.Destroy(audioGo); audioGo = null; }
        if (voiceGo != null) { UnityEngine.Object.Destroy(voiceGo); voiceGo = null; }
        base.OnClose();
    }
}

// Loads an audio clip from a file path and plays it. No Addressables.
public class TdcAudio : MonoBehaviour
{
    /// <summary>
    /// Created on the first PlayFile and reused by later calls on the same object.
    /// </summary>
    private AudioSource src;

    /// <summary>
    /// Loading is asynchronous, so playback starts only when the coroutine has fetched the clip.
    /// </summary>
    public void PlayFile(string filePath)
    {
        if (string.IsNullOrEmpty(filePath)) return;
        if (src == null)
        {
            src = gameObject.AddComponent<AudioSource>();
            src.spatialBlend = 0f;
            src.loop = false;
            src.volume = 1f;
        }
        StartCoroutine(LoadAndPlay(filePath));
    }

    private IEnumerator LoadAndPlay(string filePath)
    {
        if (!File.Exists(filePath))
        {
            Debug.LogWarning("[TraderDiscountClean] Sound file not found: " + filePath);
            yield break;
        }
        // Any extension other than .ogg or .mp3 is requested as WAV.
        AudioType type = AudioType.WAV;
        string ext = Path.GetExtension(filePath).ToLowerInvariant();
        if (ext == ".ogg") type = AudioType.OGGVORBIS;
        else if (ext == ".mp3") type = AudioType.MPEG;
        // UnityWebRequest needs a URI, so the absolute path is turned into a file URI.
        string uri = new Uri(filePath).AbsoluteUri;
        using (UnityWebRequest req = UnityWebRequestMultimedia.GetAudioClip(uri, type))
        {
            yield return req.SendWebRequest();
            if (req.result != UnityWebRequest.Result.Success)
            {
                Debug.LogWarning("[TraderDiscountClean] Sound load failed (" + filePath + "): " + req.error);
                yield break;
            }
            AudioClip clip = DownloadHandlerAudioClip.GetContent(req);
            if (clip != null && src != null)
            {
                src.clip = clip;
                src.Play();
            }
        }
    }

    // A loaded clip outlives its object unless it is destroyed with it.
    private void OnDestroy()
    {
        if (src != null && src.clip != null) UnityEngine.Object.Destroy(src.clip);
    }
}
