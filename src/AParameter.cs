/*
 * Describes one named value: localized name strings by key, an arbitrary content object,
 * visibility, a role mask and prefix/suffix text, identified by a hex GUID Id. Both copying
 * constructors build a fresh Name dictionary and take a new Id. Clone then writes the source Id
 * back, so the copy compares equal to its source. Equality and hashing use only Id and the exact
 * runtime type.
 */
using System;
using System.Collections.Generic;

public class AParameter {
    /// <summary>
    /// Each value is a single bit, so roles combine with |. Both constructors default to all three,
    /// numeric 7.
    /// </summary>
    public enum Type {
        NONE = 0,
        INPARAMETER = 1,
        OUTPARAMETER = 2,
        RESULTPARAMETER = 4
    }

    #region Variables

    public string Id;
    public Dictionary<string, string> Name;
    public object Content;
    public bool Visibility;
    public Type ParamType;
    public string Suffix;
    public string Prefix;
    public bool IsDirector;

    #endregion

    #region Constructors

    public AParameter() {
        Id = Guid.NewGuid().ToString("N");
        Name = new Dictionary<string, string>();
        Content = null;
        Visibility = true;
        ParamType = Type.INPARAMETER | Type.OUTPARAMETER | Type.RESULTPARAMETER;
        Suffix = "";
        Prefix = "";
        IsDirector = false;
    }

    public AParameter(Dictionary<string, string> name, object content = null, bool visibility = true,
        Type paramType = Type.INPARAMETER | Type.OUTPARAMETER | Type.RESULTPARAMETER, string suffix = "",
        string prefix = "", bool isDirector = false) {
        Id = Guid.NewGuid().ToString("N");
        // The new dictionary keeps the source comparer, so key lookups behave the same. A null
        // value in the source makes Clone() throw NullReferenceException.
        Name = name != null ? new Dictionary<string, string>(name.Count, name.Comparer) :
            new Dictionary<string, string>();
        if (name != null) {
            foreach (var kvp in name) {
                Name.Add(kvp.Key, kvp.Value.Clone() as string);
            }
        }

        Content = content;
        Visibility = visibility;
        ParamType = paramType;
        Suffix = suffix != null ? suffix.Clone() as string : "";
        Prefix = prefix != null ? prefix.Clone() as string : "";
        IsDirector = isDirector;
    }

    public AParameter(AParameter other) {
        Id = Guid.NewGuid().ToString("N");
        Name = other.Name != null
            ? new Dictionary<string, string>(other.Name.Count, other.Name.Comparer)
            : new Dictionary<string, string>();
        if (other.Name != null) {
            foreach (var kvp in other.Name) {
                Name.Add(kvp.Key, kvp.Value.Clone() as string);
            }
        }

        // Content is assigned by reference, so a mutable content object is shared between the copy
        // and its source.
        Content = other.Content;
        Visibility = other.Visibility;
        ParamType = other.ParamType;
        Suffix = other.Suffix != null ? other.Suffix.Clone() as string : "";
        Prefix = other.Prefix != null ? other.Prefix.Clone() as string : "";
        IsDirector = other.IsDirector;
    }

    #endregion

    #region Methods

    public AParameter Clone() {
        AParameter newParameter = new AParameter(this);
        if (newParameter != null) {
            newParameter.Id = Id != null ? Id.Clone() as string : Guid.NewGuid().ToString("N");
        }

        return newParameter;
    }

    #endregion

    #region Operators

    public static bool operator ==(AParameter _this, AParameter other) {
        if ((object)_this == null) {
            return (object)other == null;
        } else {
            return _this.Equals(other);
        }
    }

    public static bool operator !=(AParameter _this, AParameter other) {
        return !(_this == other);
    }

    public override bool Equals(object obj) {
        if (obj == null || GetType() != obj.GetType()) {
            return false;
        }

        var other = obj as AParameter;

        // Ids compare by string value. A subclass instance never equals a base instance because
        // the runtime types must match.
        return Id == other.Id;
    }

    /// <summary>
    /// Id is a public field: changing it after the object is stored in a hashed collection makes it
    /// unfindable there.
    /// </summary>
    public override int GetHashCode() {
        return Id != null ? Id.GetHashCode() : 0;
    }

    #endregion
}
