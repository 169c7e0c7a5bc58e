/*
 * Converts a tracked transform into pitch, roll and heave modifiers scaled by the current
 * settings. It then applies direction-dependent factors and can convert the result into logical
 * values through the current system's settings. GetLogicalModifiersMixed picks the final modifiers
 * by a fixed priority: emergency stop, manager override, manual input, flexible mode, then normal
 * input. All state is read from MotionVR_Manager; the class keeps none of its own.
 */
using UnityEngine;

namespace LorreNix.PlatformPackage.MotionVR
{
    public static class MotionVR_Utility
    {
        /// <summary>
        /// Transform a transform to a logical value using the given factors
        /// </summary>
        /// <param name="targetTransform"></param>
        /// <returns></returns>
        public static LogicalValues TransformToLogicalValue(Transform targetTransform, MotionVR_Factors factors)
        {
            // basePosition is left at its default of zero here, so heave comes from the
            // transform's world height.
            return LogicalModifiersToLogicalValues(ApplyFactorsToLogicalModifiers(TransformToLogicalModifiers(targetTransform), factors));
        }

        /// <summary>
        /// Transform a transform to logical modifiers
        /// </summary>
        /// <param name="targetTransform"></param>
        /// <returns></returns>
        public static LogicalModifiers TransformToLogicalModifiers(Transform targetTransform, Vector3 basePosition = default(Vector3))
        {
            // Any missing system, settings or transform gives zero modifiers rather than null.
            if (!MotionVR_Manager.IsCurrentSystemValid())
                return new LogicalModifiers(0, 0, 0);

            var settings = MotionVR_Manager.GetCurrentSettings();

            if (settings == null)
                return new LogicalModifiers(0, 0, 0);

            if (!PitchAndRollFromTransform(targetTransform, out float pitch, out float roll))
                return new LogicalModifiers(0, 0, 0);

            // Only the vertical offset counts; a basePosition at y = 1.5 with the head at y = 1.7
            // gives height 0.2.
            float height = targetTransform.position.y - basePosition.y;

            // Each axis becomes its angle or height divided by its maximum and scaled by its
            // coefficient, so 10° of pitch with a 20° maximum and coefficient 1 gives 0.5. Nothing
            // is clamped here; the P5MP driver clamps cylinder lengths later.
            return new LogicalModifiers(
                settings.COEFFICIENT_PITCH_AMPLITUDE * pitch / settings.MAX_PITCH_AMPLITUDE,
                settings.COEFFICIENT_ROLL_AMPLITUDE * roll / settings.MAX_ROLL_AMPLITUDE,
                settings.COEFFICIENT_HEAVE_AMPLITUDE * height / settings.MAX_HEAVE_AMPLITUDE
            );
        }

        /// <summary>
        /// Get Pitch and Roll from transform rotation
        /// </summary>
        /// <param name="targetTransform"></param>
        /// <param name="pitch"></param>
        /// <param name="roll"></param>
        /// <returns></returns>
        public static bool PitchAndRollFromTransform(Transform targetTransform, out float pitch, out float roll)
        {
            if (targetTransform == null)
            {
                pitch = 0;
                roll = 0;

                return false;
            }

            // Flattening onto the horizontal plane gives the reference direction. When looking
            // straight up, this becomes the zero vector, and SignedAngle then returns 0.
            var forward = new Vector3(targetTransform.forward.x, 0, targetTransform.forward.z).normalized;
            var right = new Vector3(targetTransform.right.x, 0, targetTransform.right.z).normalized;

            // Worked through Vector3.Cross: looking up by 10° gives pitch -10, and dipping the
            // right side by 10° gives roll +10.
            pitch = -SignedAngle(targetTransform.forward, forward, targetTransform.right);
            roll = SignedAngle(targetTransform.right, right, targetTransform.forward);

            return true;
        }

        /// <summary>
        /// Apply factors to logical modifiers
        /// </summary>
        /// <param name="logicalModifiers"></param>
        /// <returns></returns>
        public static LogicalModifiers ApplyFactorsToLogicalModifiers(LogicalModifiers logicalModifiers, MotionVR_Factors factors)
        {
            if (logicalModifiers == null || factors == null)
                return LogicalModifiers.Zero;

            // The sign picks the factor: pitch 0.3 uses Factor_Front, and roll -0.4 with
            // Factor_Left 0.5 gives -0.2. A zero value takes the negative-side factor but stays
            // zero.
            return new LogicalModifiers(logicalModifiers.pitch * (logicalModifiers.pitch > 0 ? factors.Factor_Front : factors.Factor_Rear),
                    logicalModifiers.roll * (logicalModifiers.roll > 0 ? factors.Factor_Right : factors.Factor_Left),
                    logicalModifiers.heave * (logicalModifiers.heave > 0 ? factors.Factor_Up : factors.Factor_Down));
        }

        /// <summary>
        /// Transform a LogicalModifiers to exact values by using MotionVR_Manager's current settings
        /// </summary>
        /// <param name="logicalModifiers"></param>
        /// <returns></returns>
        public static LogicalValues LogicalModifiersToLogicalValues(LogicalModifiers logicalModifiers)
        {
            // No null check here: this needs a current system whose settings object is set.
            return MotionVR_Manager.GetCurrentSystem().motionVR_Settings.ConvertModifiersToLogicalValues(logicalModifiers);
        }

        /// <summary>
        /// Both vectors are projected onto the plane perpendicular to axis, and the unsigned angle
        /// between them is signed by whether their cross product points along or against axis.
        /// Parallel, opposite or zero-length projections all give a zero cross product and return
        /// 0.
        /// </summary>
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            Vector3 fromProjectedDir = ProjectPointOnPlane(Vector3.zero, axis, from);
            Vector3 toProjectedDir = ProjectPointOnPlane(Vector3.zero, axis, to);

            Vector3 cross = Vector3.Cross(fromProjectedDir, toProjectedDir);
            if (cross == Vector3.zero)
            {
                return 0f;
            }

            float angle = Vector3.Angle(fromProjectedDir, toProjectedDir);
            if (Vector3.Angle(cross, axis) > 90)
            {
                return -angle;
            }

            return angle;
        }

        /// <summary>
        /// Removes the component of point along the normalized normal, measured from plane_origin.
        /// </summary>
        public static Vector3 ProjectPointOnPlane(Vector3 plane_origin, Vector3 plane_normal, Vector3 point)
        {
            Vector3 plane_normalized = plane_normal.normalized;
            float distance = Vector3.Dot(point - plane_origin, plane_normalized);
            return point - distance * plane_normalized;
        }

        /// <summary>
        /// Get final logical modifiers based on MotionVR_Manager's current state
        /// </summary>
        /// <param name="platformFullyInitialized"></param>
        /// <param name="emergencyStop"></param>
        /// <param name="overridedByManager"></param>
        /// <param name="flexibleModeEnabled"></param>
        /// <param name="manuallyControlled"></param>
        /// <param name="currentLogicalModifiers"></param>
        /// <param name="overridedLogicalModifiers"></param>
        /// <param name="wantedLogicalModifiers"></param>
        /// <returns></returns>
        public static LogicalModifiers GetLogicalModifiersMixed(bool platformFullyInitialized, bool emergencyStop, bool overridedByManager, bool flexibleModeEnabled, bool manuallyControlled, LogicalModifiers currentLogicalModifiers, LogicalModifiers overridedLogicalModifiers, ref LogicalModifiers wantedLogicalModifiers, bool special_applyFactorsOnFlexibleModeOnly, bool special_allowFlexibleModeMixAnteroPosterior, float special_percentageFlexibleModeMixAnteroPosterior, bool special_allowFlexibleModeMixMedioLateral, float special_percentageFlexibleModeMixMedioLateral)
        {
            // The only null return, given when there is no manager or the platform is not fully
            // initialized; callers must handle it.
            if (MotionVR_Manager.instance == null || !platformFullyInitialized)
                return null;

            //RETURN CURRENT LOGICAL MODIFIER
            if (emergencyStop)
            {
                // In the emergency-stop and override branches, the caller's wanted modifiers still
                // receive factors so they stay current, but the held or override values are
                // returned instead.
                wantedLogicalModifiers = MotionVR_Utility.ApplyFactorsToLogicalModifiers(wantedLogicalModifiers, MotionVR_Manager.GetCurrentFactors());
                return (currentLogicalModifiers != null) ? currentLogicalModifiers : LogicalModifiers.Zero;
            }

            //RETURN OVERRIDED LOGICAL MODIFIER
            if (overridedByManager)
            {
                wantedLogicalModifiers = MotionVR_Utility.ApplyFactorsToLogicalModifiers(wantedLogicalModifiers, MotionVR_Manager.GetCurrentFactors());
                return (overridedLogicalModifiers != null) ? overridedLogicalModifiers : LogicalModifiers.Zero;
            }

            //RETURN MANUALLY CONTROLLED LOGICAL MODIFIER
            if (manuallyControlled)
            {
                // Manual control replaces the caller's wanted modifiers with factored input from
                // MotionVR_Manager.
                wantedLogicalModifiers = MotionVR_Utility.ApplyFactorsToLogicalModifiers(MotionVR_Manager.GetModifiersFromInput(), MotionVR_Manager.GetCurrentFactors());
                return (wantedLogicalModifiers != null) ? wantedLogicalModifiers : LogicalModifiers.Zero;
            }

            // With special_applyFactorsOnFlexibleModeOnly set, the normal path uses the raw wanted
            // modifiers, and only the flexible source is factored.
            var logicalModifiersWithFactors = (special_applyFactorsOnFlexibleModeOnly) ? wantedLogicalModifiers : MotionVR_Utility.ApplyFactorsToLogicalModifiers(wantedLogicalModifiers, MotionVR_Manager.GetCurrentFactors());

            //RETURN FLEXIBLE MODIFIER
            if (flexibleModeEnabled)
            {
                var flexibleModifiers = (flexibleModeEnabled) ? MotionVR_Utility.ApplyFactorsToLogicalModifiers(MotionVR_Manager.instance.FlexibleMode.GetLogicalValuesFromStaticVRSystem(), MotionVR_Manager.GetCurrentFactors()) : null;

                // Each mixed axis lerps from the normal value toward the flexible value; normal
                // pitch 0.2, flexible 0.6 and 25% give 0.3. Heave always keeps the normal value in
                // these branches.
                if (special_allowFlexibleModeMixAnteroPosterior & special_allowFlexibleModeMixMedioLateral)
                {
                    // These branches set properties on the object wantedLogicalModifiers refers to
                    // instead of replacing the reference.
                    wantedLogicalModifiers.Pitch = Mathf.Lerp(logicalModifiersWithFactors.Pitch, flexibleModifiers.Pitch, special_percentageFlexibleModeMixAnteroPosterior);
                    wantedLogicalModifiers.Roll = Mathf.Lerp(logicalModifiersWithFactors.Roll, flexibleModifiers.Roll, special_percentageFlexibleModeMixMedioLateral);
                    wantedLogicalModifiers.Heave = logicalModifiersWithFactors.Heave;
                }
                else
                if (special_allowFlexibleModeMixAnteroPosterior)
                {
                    wantedLogicalModifiers.Pitch = Mathf.Lerp(logicalModifiersWithFactors.Pitch, flexibleModifiers.Pitch, special_percentageFlexibleModeMixAnteroPosterior);
                    wantedLogicalModifiers.Roll = logicalModifiersWithFactors.Roll;
                    wantedLogicalModifiers.Heave = logicalModifiersWithFactors.Heave;
                }
                else
                if (special_allowFlexibleModeMixMedioLateral)
                {
                    wantedLogicalModifiers.Pitch = logicalModifiersWithFactors.Pitch;
                    wantedLogicalModifiers.Roll = Mathf.Lerp(logicalModifiersWithFactors.Roll, flexibleModifiers.Roll, special_percentageFlexibleModeMixMedioLateral);
                    wantedLogicalModifiers.Heave = logicalModifiersWithFactors.Heave;
                }
                else
                {
                    // With neither mix flag set, the flexible modifiers replace the wanted ones
                    // entirely.
                    wantedLogicalModifiers = flexibleModifiers;
                }

                return (wantedLogicalModifiers != null) ? wantedLogicalModifiers : LogicalModifiers.Zero;
            }
            //OTHERWISE RETURN NORMAL LOGICAL MODIFIER
            else
            {
                wantedLogicalModifiers = logicalModifiersWithFactors;
                return (wantedLogicalModifiers != null) ? wantedLogicalModifiers : LogicalModifiers.Zero;
            }
        }
    }
}
