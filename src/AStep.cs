/*
 * A step owning its own ParameterManager, identified by a hex GUID Id. Constructors take a fresh
 * Id and store ParameterManager.Clone() of the given or source manager, or a new empty one for
 * null. Clone then copies the source Id back, so the result equals the source under the Id-only
 * Equals.
 */
using System;

public class AStep {
    #region Variables

    public string Id;

    public ParameterManager ParameterManager;

    #endregion

    #region Constructors

    public AStep() {
        Id = Guid.NewGuid().ToString("N");
        ParameterManager = new ParameterManager();
    }

    public AStep(ParameterManager parameterManager) {
        Id = Guid.NewGuid().ToString("N");
        ParameterManager = parameterManager != null ? parameterManager.Clone() : new ParameterManager();
    }

    public AStep(AStep other) {
        Id = Guid.NewGuid().ToString("N");
        ParameterManager = other.ParameterManager != null ? other.ParameterManager.Clone() : new ParameterManager();
    }

    #endregion

    #region Methods

    public AStep Clone() {
        AStep newStep = new AStep(this);
        if (newStep != null) {
            // A null source Id yields an empty Id here, not a new GUID as in AParameter.Clone.
            newStep.Id = Id != null ? Id.Clone() as string : "";
        }

        return newStep;
    }

    #endregion

    #region Operators

    public static bool operator ==(AStep _this, AStep other) {
        if ((object)_this == null) {
            return (object)other == null;
        } else {
            return _this.Equals(other);
        }
    }

    public static bool operator !=(AStep _this, AStep other) {
        return !(_this == other);
    }

    public override bool Equals(object obj) {
        if (obj == null || GetType() != obj.GetType()) {
            return false;
        }
        
        var other = obj as AStep;
        
        return Id == other.Id;
    }

    public override int GetHashCode() {
        // Throws NullReferenceException if Id or ParameterManager is null.
        return Id.GetHashCode() ^ ParameterManager.GetHashCode();
    }

    #endregion
}
