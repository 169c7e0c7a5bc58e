/*
 * Concrete serializable subclasses of the generic UnityEvent, one per argument type, so Unity can
 * serialize fields of these types and wire listeners in the Inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class UnityEventFloat : UnityEvent<float> { }

[Serializable]
public class UnityEventInt : UnityEvent<int> { }

[Serializable]
public class UnityEventBool : UnityEvent<bool> { }

[Serializable]
public class UnityEventGameObject : UnityEvent<GameObject> { }

[Serializable]
public class UnityEventVector2 : UnityEvent<Vector2> { }

[Serializable]
public class UnityEventVector3 : UnityEvent<Vector3> { }

[Serializable]
public class UnityEventPatientCapability : UnityEvent<Dictionary<int, float>> { }
