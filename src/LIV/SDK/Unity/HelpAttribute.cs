/*
 * Attribute carrying a help string on a field, for an Inspector drawer to show.
 */
using UnityEngine;

namespace LIV.SDK.Unity
{
    /// <summary>
    /// Used for displaying help in the Unity Inspector.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = true)]
    public class HelpAttribute : PropertyAttribute
    {
        /// <summary>
        /// Set once by the constructor.
        /// </summary>
        public readonly string text;

        public HelpAttribute(string text)
        {
            this.text = text;
        }
    }
}
