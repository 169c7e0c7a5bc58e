/*
 * Platform driver whose overrides each set MotionVR_Manager.instance.isActive to false and then
 * throw NotImplementedException. SendModifierToPlatform stores the modifiers in
 * _wantedLogicalModifiers before throwing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace LorreNix.PlatformPackage.MotionVR
{
    /// <summary>
    /// The system created to drive Platform System 2RM 150
    /// </summary>
    [System.Serializable]
    public class MotionVR_System_PS_2RM_150 : MotionVR_System
    {
        /// <summary>
        /// These bodies contain no yield, so they run as soon as they are called rather than when
        /// iterated. The manager is marked inactive, and then NotImplementedException reaches the
        /// caller directly.
        /// </summary>
        internal override System.Collections.IEnumerator StartPlatform()
        {
            MotionVR_Manager.instance.isActive = false;
            throw new NotImplementedException();
        }

        internal override System.Collections.IEnumerator StopPlatform(bool leaveOnStop)
        {
            MotionVR_Manager.instance.isActive = false;
            throw new NotImplementedException();
        }

        internal override void StopPlatformEditor()
        {
            MotionVR_Manager.instance.isActive = false;
            throw new NotImplementedException();
        }

        internal override void SendModifierToPlatform(LogicalModifiers logicalModifiers)
        {
            _wantedLogicalModifiers = logicalModifiers;

            throw new NotImplementedException();
        }
    }
}
