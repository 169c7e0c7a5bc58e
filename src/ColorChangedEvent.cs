/*
 * Declares Unity events that carry a colour or three float values.
 */
using UnityEngine.Events;
using UnityEngine;
using System;

[Serializable]
public class ColorChangedEvent : UnityEvent<Color> { }
public class HSVChangedEvent : UnityEvent<float, float, float> { }
