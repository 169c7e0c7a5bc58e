/// <summary>
/// Bundles a selected-module string, a selected-patient string and a SettingsManager tree, and
/// copies them deeply. Every constructor turns a null string into an empty one and a null
/// SettingsManager into a fresh one, so no field starts null. ModuleSettingsChecker and
/// ModuleValuesImporter load it from Input.json and split SelectedModule on ';'.
/// </summary>
public class CommunicationSettings
{
    public string SelectedModule;
    public string SelectedPatient;
    public SettingsManager Settings;

    public CommunicationSettings()
    {
        SelectedModule = "";
        SelectedPatient = "";
        Settings = new SettingsManager();
    }
    
    public CommunicationSettings(string selectedModule, string selectedPatient = "", SettingsManager settings = null)
    {
        SelectedModule = selectedModule != null ? (string)selectedModule.Clone() : "";
        SelectedPatient = selectedPatient != null ? (string)selectedPatient.Clone() : "";
        Settings = settings != null ? settings.Clone() : new SettingsManager();
    }

    /// <summary>
    /// Throws NullReferenceException when other is null; Clone goes through this constructor.
    /// </summary>
    public CommunicationSettings(CommunicationSettings other)
    {
        SelectedModule = other.SelectedModule != null ? (string)other.SelectedModule.Clone() : "";
        SelectedPatient = other.SelectedPatient != null ? (string)other.SelectedPatient.Clone() : "";
        Settings = other.Settings != null ? other.Settings.Clone() : new SettingsManager();
    }

    public CommunicationSettings Clone()
    {
        return new CommunicationSettings(this);
    }
}
