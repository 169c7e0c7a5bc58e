/*
 * Where a communication parameter's value lives: in a UI component, or behind a MonoBehaviour's
 * import and export methods.
 */
public enum ParameterStatusType
{
    UI_COMPONENT,
    MONOBEHAVIOUR
}
