/*
 * A non-generic SerializableDictionary subclass mapping strings to CommunicationParameter values.
 */
using System;

[Serializable]
public class DictionaryStringCommunicationParameter : SerializableDictionary<string, CommunicationParameter> { }
