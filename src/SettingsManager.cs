/// <summary>
/// Aggregates the six settings parts carried inside CommunicationSettings: session parameters,
/// submodules, session settings with steps, manual, usage advice and shortcuts. Each constructor
/// leaves every part non-null. Copying goes part by part through each part's own Clone, so a copy
/// shares no manager object with its source, and parameters, steps and submodules are cloned too.
/// </summary>
public class SettingsManager
{
    public SessionParametersManager SessionParametersManager;
    public SubmodulesManager SubmodulesManager;
    public SessionSettingsManager SessionSettingsManager;
    public ManualManager ManualManager;
    public UsingAdviceManager UsingAdviceManager;
    public ShortcutManager ShortcutManager;

    public SettingsManager()
    {
        SessionParametersManager = new SessionParametersManager();
        SubmodulesManager = new SubmodulesManager();
        SessionSettingsManager = new SessionSettingsManager();
        ManualManager = new ManualManager();
        UsingAdviceManager = new UsingAdviceManager();
        ShortcutManager = new ShortcutManager();
    }
    
    /// <summary>
    /// Only the first argument is required. Any omitted or null part becomes a fresh empty manager,
    /// and given parts are cloned, so later edits to the caller's objects do not reach this
    /// instance.
    /// </summary>
    public SettingsManager(SessionParametersManager sessionParametersManager, SubmodulesManager submodulesManager = null, SessionSettingsManager sessionSettingsManager = null, ManualManager manualManager = null, UsingAdviceManager usingAdviceManager = null, ShortcutManager shortcutManager = null)
    {
        SessionParametersManager = sessionParametersManager != null ? sessionParametersManager.Clone() : new SessionParametersManager();
        SubmodulesManager = submodulesManager != null ? submodulesManager.Clone() : new SubmodulesManager();
        SessionSettingsManager = sessionSettingsManager != null ? sessionSettingsManager.Clone() : new SessionSettingsManager();
        ManualManager = manualManager != null ? manualManager.Clone() : new ManualManager();
        UsingAdviceManager = usingAdviceManager != null ? usingAdviceManager.Clone() : new UsingAdviceManager();
        ShortcutManager = shortcutManager != null ? shortcutManager.Clone() : new ShortcutManager();
    }
    
    /// <summary>
    /// Null parts of other become empty managers rather than being copied as null; other itself
    /// must not be null.
    /// </summary>
    public SettingsManager(SettingsManager other)
    {
        SessionParametersManager = other.SessionParametersManager != null ? other.SessionParametersManager.Clone() : new SessionParametersManager();
        SubmodulesManager = other.SubmodulesManager != null ? other.SubmodulesManager.Clone() : new SubmodulesManager();
        SessionSettingsManager = other.SessionSettingsManager != null ? other.SessionSettingsManager.Clone() : new SessionSettingsManager();
        ManualManager = other.ManualManager != null ? other.ManualManager.Clone() : new ManualManager();
        UsingAdviceManager = other.UsingAdviceManager != null ? other.UsingAdviceManager.Clone() : new UsingAdviceManager();
        ShortcutManager = other.ShortcutManager != null ? other.ShortcutManager.Clone() : new ShortcutManager();
    }

    public SettingsManager Clone()
    {
        return new SettingsManager(this);
    }
}
