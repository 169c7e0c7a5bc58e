/// <summary>
/// A key/value pair whose parts can be reassigned, unlike KeyValuePair. The copy constructor and
/// Clone assign Key and Value directly, so reference-type contents stay shared between copies.
/// </summary>
public class ModifiableKeyValuePair<_Key, _Value>
{
    public _Key Key { get; set; }
    public _Value Value { get; set; }

    public ModifiableKeyValuePair()
    {
    }

    public ModifiableKeyValuePair(_Key key, _Value val)
    {
        Key = key;
        Value = val;
    }

    public ModifiableKeyValuePair(ModifiableKeyValuePair<_Key, _Value> other)
    {
        Key = other.Key;
        Value = other.Value;
    }
    
    public ModifiableKeyValuePair<_Key, _Value> Clone()
    {
        return new ModifiableKeyValuePair<_Key, _Value>(this);
    }
}
