/*
 * Holds the serializable configuration and base behaviour for a motion platform. Per-direction
 * scale factors stay within 0..1 when set through their properties. A flexible-mode block reads
 * the smoothed StaticVR axis as modifiers. The settings map modifiers in -1..1 onto an integer
 * logical range. An abstract platform system's default start and stop routines only mark the
 * MotionVR manager inactive. Modifiers such as those from GetLogicalValuesFromStaticVRSystem can
 * be converted with ConvertModifiersToLogicalValues, and by default SendModifierToPlatform only
 * records modifiers as the wanted ones.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using LorreNix.PlatformPackage.StaticVR;

namespace LorreNix.PlatformPackage.MotionVR
{
    [Serializable]
    public class MotionVR_Factors
    {
        /// <summary>
        /// Range limits only the inspector slider; code that writes this public field directly is
        /// not clamped, while the lowercase property below is.
        /// </summary>
        [Range(0f, 1f)]
        public float Factor_Left = 1f;
        /// <summary>
        /// The setter clamps through Mathf.Clamp01, so 1.5 is stored as 1 and -0.2 as 0; the other
        /// five direction pairs follow the same pattern.
        /// </summary>
        public float factor_Left
        {
            get
            {
                return Factor_Left;
            }
            set
            {
                Factor_Left = Mathf.Clamp01(value);
            }
        }
        [Range(0f, 1f)]
        public float Factor_Right = 1f;
        public float factor_Right
        {
            get
            {
                return Factor_Right;
            }
            set
            {
                Factor_Right = Mathf.Clamp01(value);
            }
        }
        [Range(0f, 1f)]
        public float Factor_Front = 1f;
        public float factor_Front
        {
            get
            {
                return Factor_Front;
            }
            set
            {
                Factor_Front = Mathf.Clamp01(value);
            }
        }
        [Range(0f, 1f)]
        public float Factor_Rear = 1f;
        public float factor_Rear
        {
            get
            {
                return Factor_Rear;
            }
            set
            {
                Factor_Rear = Mathf.Clamp01(value);
            }
        }
        [Range(0f, 1f)]
        public float Factor_Up = 1f;
        public float factor_Up
        {
            get
            {
                return Factor_Up;
            }
            set
            {
                Factor_Up = Mathf.Clamp01(value);
            }
        }
        [Range(0f, 1f)]
        public float Factor_Down = 1f;
        public float factor_Down
        {
            get
            {
                return Factor_Down;
            }
            set
            {
                Factor_Down = Mathf.Clamp01(value);
            }
        }
    }

    [Serializable]
    public class MotionVR_FlexibleMode
    {
        public bool isFlexibleModeEnable;

        /// <summary>
        /// Inspector-limited to 0..1, with a default halfway value of 0.5.
        /// </summary>
        [Range(0f, 1f)]
        public float percentageFlexibleModeMixAnteroPosterior = 0.5f;
        public bool applyFactorsOnFlexibleModeOnly;

        public bool allowFlexibleModeMixAnteroPosterior;
        public bool allowFlexibleModeMixMedioLateral;
        [Range(0f, 1f)]
        public float percentageFlexibleModeMixMedioLateral = 0.5f;

        public LogicalModifiers GetLogicalValuesFromStaticVRSystem()
        {
            Vector2 _axis = StaticVR_Manager.Input.GetAxis(true);
            // Reads the smoothed axis (GetAxis(true)); its y goes to the first constructor
            // argument, x to the second, and the third is fixed at 0.
            return new LogicalModifiers(_axis.y, _axis.x, 0); // Y = AP, X = ML
        }
    }

    [Serializable]
    public class MotionVR_Settings
    {
        public int MIN_LOGICAL_VALUE = 0;
        public int MAX_LOGICAL_VALUE = 65535;
        public float MAX_PITCH_AMPLITUDE = 10f;
        public float MAX_ROLL_AMPLITUDE = 10f;
        public float MAX_HEAVE_AMPLITUDE = 10f;

        public float COEFFICIENT_PITCH_AMPLITUDE = 1f;
        public float COEFFICIENT_ROLL_AMPLITUDE = 1f;
        public float COEFFICIENT_HEAVE_AMPLITUDE = 1f;

        public LogicalValues ConvertModifiersToLogicalValues(LogicalModifiers logicalModifiers)
        {
            // Converts each of the three modifiers independently with the same MIN/MAX logical
            // bounds.
            return new LogicalValues(
                ConvertModifierToLogicalValue(logicalModifiers.pitch, MIN_LOGICAL_VALUE, MAX_LOGICAL_VALUE),
                ConvertModifierToLogicalValue(logicalModifiers.roll, MIN_LOGICAL_VALUE, MAX_LOGICAL_VALUE),
                ConvertModifierToLogicalValue(logicalModifiers.heave, MIN_LOGICAL_VALUE, MAX_LOGICAL_VALUE)
                );
        }
        private int ConvertModifierToLogicalValue(float x, int min, int max)
        {
            // Linear map of -1..1 onto min..max; with 0..65535, x=-1 gives 0, x=1 gives 65535, and
            // x=0 gives 32767.5, which RoundToInt rounds to 32768; inputs outside -1..1 are not
            // clamped and land outside min..max.
            return Mathf.RoundToInt((max - min) / 2f * (x + 1) + min);
        }
    }

    [Serializable]
    public abstract class MotionVR_System
    {
        public MotionVR_Settings motionVR_Settings;

        /// <summary>
        /// Only _wantedLogicalModifiers is written by the base class; derived systems decide how
        /// current and wanted values relate.
        /// </summary>
        protected LogicalModifiers _currentLogicalModifiers;
        protected LogicalModifiers _wantedLogicalModifiers;

        public bool isPlatformStarted, isPlatformConnected, isPlatformInitialized, isPlatformInitializing;

        /// <summary>
        /// Default coroutine clears MotionVR_Manager.instance.isActive and finishes at once; it
        /// requires that instance to exist.
        /// </summary>
        internal virtual IEnumerator StartPlatform()
        {
            MotionVR_Manager.instance.isActive = false;
            yield break;
        }
        internal virtual IEnumerator StopPlatform(bool leaveOnStop)
        {
            MotionVR_Manager.instance.isActive = false;
            yield break;
        }
        /// <summary>
        /// Non-coroutine counterpart of StopPlatform with the same single effect.
        /// </summary>
        internal virtual void StopPlatformEditor()
        {
            MotionVR_Manager.instance.isActive = false;
        }
        /// <summary>
        /// Base behaviour only stores the request; nothing is sent here.
        /// </summary>
        internal virtual void SendModifierToPlatform(LogicalModifiers logicalModifiers)
        {
            _wantedLogicalModifiers = logicalModifiers;
        }
    }
}
