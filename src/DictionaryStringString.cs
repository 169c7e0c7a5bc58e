/*
 * A non-generic SerializableDictionary subclass mapping strings to strings.
 */
using System;

[Serializable]
public class DictionaryStringString : SerializableDictionary<string, string> { }
