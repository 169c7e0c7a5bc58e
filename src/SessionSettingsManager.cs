/// <summary>
/// Pairs a ParameterManager with a StepManager for session settings. Every constructor deep-copies
/// the given managers through Clone and replaces null ones with empty managers, so both fields
/// start non-null. The add methods forward to them and store the added objects by reference.
/// </summary>
public class SessionSettingsManager
{
    public ParameterManager ParameterManager;
    public StepManager StepManager;
    
    public SessionSettingsManager()
    {
        ParameterManager = new ParameterManager();
        StepManager = new StepManager();
    }
    
    /// <summary>
    /// Passing null for either argument gives an empty manager for that part, not an error.
    /// </summary>
    public SessionSettingsManager(ParameterManager parameterManager, StepManager stepManager)
    {
        ParameterManager = parameterManager != null ? parameterManager.Clone() : new ParameterManager();
        StepManager = stepManager != null ? stepManager.Clone() : new StepManager();
    }
    
    public SessionSettingsManager(SessionSettingsManager other)
    {
        ParameterManager = other.ParameterManager != null ? other.ParameterManager.Clone() : new ParameterManager();
        StepManager = other.StepManager != null ? other.StepManager.Clone() : new StepManager();
    }
    
    
    // ======== Parameter CRUD ======== //
    
    public void AddParameter(string key, AParameter value) {
        ParameterManager.AddParameter(key, value);
    }
    
    // ======== Step CRUD ======== //
    
    public void AddStep(AStep step) {
        StepManager.AddStep(step);
    }
    
    public SessionSettingsManager Clone()
    {
        return new SessionSettingsManager(this);
    }
}
