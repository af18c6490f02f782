using UnityEngine;

/// <summary>
/// The in-game overlay's switches and the textures the other scripts draw it with. The scripts
/// draw the HUD themselves; they ask Check() first and read the part flags for their own piece.
/// </summary>
public class HUD : MonoBehaviour {

    private static HUD _instance = null;

    private void OnDestroy() {
        _instance = null;
    }

    public static HUD Get {
        get {
            if (_instance == null)
                _instance = FindObjectOfType(typeof(HUD)) as HUD;
            return _instance;
        }
    }

    #region Switches
    // Turned off while a menu, the map, the inventory, the mission log, the skill editor or a
    // cutscene camera covers the screen, and back on when it closes.
    public bool HudEnabled = true;
    // The HUD kept off regardless of HudEnabled; MouseLook leaves HudEnabled off while it is set.
    public bool Hidden = false;
    // The crosshair that MouseLook draws at the aim point while the mouse is locked.
    public bool cursorVisible = true;
    // The HUD parts, turned on one by one by the tutorial and all at once on later levels.
    public bool healthbars = true;
    public bool skillbars = true;
    public bool manabar = true;
    public bool minimap = true;
    public bool itemcorn = true;
    #endregion

    #region Textures
    public Texture2D Black;
    public Texture2D White;
    public Texture2D Red;
    public Texture2D Accept;
    public Texture2D Decline;
    public Texture2D Cursor;
    public Texture2D Pentagram;
    public Texture2D LuciusLogo;
    public Texture2D BelroRexLogo;
    public Texture2D Breakline;
    public Texture2D KeyboardBG;
    public Texture2D SubBg;
    public Texture2D RTopBg;
    public Texture2D Notify;
    public Texture2D MapHelper;
    public Texture2D ScreenTextBG;
    public Texture2D HudIconTitle;
    public Texture2D SelectedItemBG;
    public Texture2D SlotText;
    public Texture2D SlotFocus;
    public Texture2D SlotGlow;
    public Texture2D SlotCombine;
    public Texture2D SlotCombineParent;
    public Texture2D FastInvSlot;
    public Texture2D SkillsBottomBG;
    public Texture2D SkillsLevel;
    public Texture2D Levels;
    public Texture2D Lifeline;
    public Texture2D LifelineEffect;
    public Texture2D LifelineEffectFull;
    public Texture2D Manabar;
    public Texture2D ManaFrame;
    public Texture2D TargetTexture;
    public Texture2D TargetedTexture;
    public Texture2D DetectionBar_L;
    public Texture2D DetectionBar_R;
    public Texture2D HeardTexture;
    public Texture2D VisibleTexture;
    #endregion

    private void Awake() {
        if (_instance == null) _instance = this;
    }

    /// <summary>
    /// Whether the HUD may be drawn now: there is a HUD, a level is being played (never in the
    /// menu level), it is enabled, and it is not hidden. Menus, the map, the inventory, the log
    /// and cutscene cameras turn HudEnabled off themselves, so they are covered by it.
    /// </summary>
    public static bool Check() {
        HUD hud = Get;
        if (hud == null)
            return false;
        if (!MainGame.Get || !MainGame.Get.GameHasStarted)
            return false;
        return hud.HudEnabled && !hud.Hidden;
    }
}
