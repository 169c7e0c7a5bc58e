/*
 * A named group of parameters identified by a hex GUID Id. It follows the same copy rules as
 * AStep: constructors take a fresh Id and the Clone of any given ParameterManager, and Clone
 * restores the source Id so copy and source compare equal. Equality and hashing use only Id and
 * the exact runtime type.
 */
using System;

public class ASubmodule {
    #region Variables

    public string Id;

    public string Name;

    public ParameterManager ParameterManager;

    #endregion

    #region Constructors

    public ASubmodule() {
        Id = Guid.NewGuid().ToString("N");
        Name = "";
        ParameterManager = new ParameterManager();
    }

    public ASubmodule(string name, ParameterManager parameterManager = null) {
        Id = Guid.NewGuid().ToString("N");
        // A null name becomes an empty string, so Name is not null right after construction.
        Name = name != null ? name.Clone() as string : "";
        ParameterManager = parameterManager != null ? parameterManager.Clone() : new ParameterManager();
    }

    public ASubmodule(ASubmodule other) {
        Id = Guid.NewGuid().ToString("N");
        Name = other.Name != null ? other.Name.Clone() as string : "";
        ParameterManager = other.ParameterManager != null ? other.ParameterManager.Clone() : new ParameterManager();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Adds to this submodule's own manager, which is the stored Clone result rather than any
    /// manager passed to the constructor. What happens on a duplicate key is decided by
    /// ParameterManager.AddParameter.
    /// </summary>
    public void AddParameter(string key, AParameter value) {
        ParameterManager.AddParameter(key, value);
    }

    public ASubmodule Clone() {
        ASubmodule newSubmodule = new ASubmodule(this);
        if (newSubmodule != null) {
            newSubmodule.Id = Id != null ? Id.Clone() as string : "";
        }

        return newSubmodule;
    }

    #endregion

    #region Operators

    public static bool operator ==(ASubmodule _this, ASubmodule other) {
        if ((object)_this == null) {
            return (object)other == null;
        } else {
            return _this.Equals(other);
        }
    }

    public static bool operator !=(ASubmodule _this, ASubmodule other) {
        return !(_this == other);
    }

    public override bool Equals(object obj) {
        if (obj == null || GetType() != obj.GetType()) {
            return false;
        }
        
        var other = obj as ASubmodule;
        
        return Id == other.Id;
    }

    public override int GetHashCode() {
        return Id != null ? Id.GetHashCode() : 0;
    }

    #endregion
}
