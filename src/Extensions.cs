/*
 * Extension helpers for three jobs: list copies that clone every element; reflection lookups of
 * methods with an exact signature, on one MonoBehaviour or on all MonoBehaviours of a GameObject;
 * and an element-wise list comparison that the lookup uses for parameter types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;


public static class Extensions
{
    public static IList<T> Clone<T>(this IList<T> listToClone) where T: ICloneable
    {
        return listToClone.Select(item => (T)item.Clone()).ToList();
    }
    
    public static IList<T> Clone<T>(this IList<ASubmodule> listToClone) where T: ASubmodule
    {
        return listToClone.Select(item => (T)item.Clone()).ToList();
    }
    
    public static IList<T> Clone<T>(this IList<AStep> listToClone) where T: AStep
    {
        return listToClone.Select(item => (T)item.Clone()).ToList();
    }

    /// <summary>
    /// The return type must match exactly, not through inheritance. A null paramTypes keeps only
    /// parameterless methods. Otherwise the parameter types must match one by one in order, so
    /// (int, string) does not match (string, int).
    /// </summary>
    public static List<MethodInfo> GetMethods(this MonoBehaviour mb, Type returnType, Type[] paramTypes, BindingFlags flags) 
    {
        return mb.GetType()
            .GetMethods(flags)
            .Where(m => m.ReturnType == returnType) // filter by return type
            .Select(m => new { m, Params = m.GetParameters() }) // fetch params
            .Where(x => paramTypes != null ? (x.Params.Length == paramTypes.Length && x.Params.Select(p => p.ParameterType).ToArray().IsEqualTo(paramTypes)) : x.Params.Length == 0) // filter by param types
            .Select(x => x.m) // select method 
            .ToList();
    }
    
    public static List<MethodInfo> GetMethods(this GameObject go, Type returnType, Type[] paramTypes, BindingFlags flags) 
    {
        MonoBehaviour[] comps = go.GetComponents<MonoBehaviour>();
        List<MethodInfo> mis = new List<MethodInfo>();
        foreach(var mo in comps)
        {
            mis.AddRange(mo.GetMethods(returnType, paramTypes, flags));
        }
        return mis;
    }


    /// <summary>
    /// Compares elements with each one's Equals after checking counts; a null element in list
    /// throws.
    /// </summary>
    public static bool IsEqualTo<T>(this IList<T> list, IList<T> other)
    {
        if(list.Count != other.Count) return false;
        for(int i = 0, count = list.Count; i < count; i++)
        {
            if(!list[i].Equals(other[i])) return false;
        }
        return true;
    }
}
