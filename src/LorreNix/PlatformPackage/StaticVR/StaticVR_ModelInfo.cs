/*
 * Holds the current platform footprint and gap between sensor centres as static Size and
 * GapBetweenCenters. SetStaticVRInfo or SetMotionVRInfo switches them between two preset pairs.
 */
using UnityEngine;

namespace LorreNix.PlatformPackage.StaticVR
{
    public class StaticVR_ModelInfo
    {
        public static Vector2 staticVRSize = new Vector2(123, 238);
        public static Vector2 staticVRGap = new Vector2(183, 0); // gap entre les deux centres de capteur

        public static Vector2 motionVRSize = new Vector2(215, 340);
        public static Vector2 motionVRGap = new Vector2(277, 0); // gap entre les deux centres de capteur

        /// <summary>
        /// Both properties stay at Vector2.zero until a setter method or the constructor runs.
        /// </summary>
        public static Vector2 Size { get; private set; }
        public static Vector2 GapBetweenCenters { get; private set; }

        /// <summary>
        /// The constructor writes static properties, so creating any instance replaces the values
        /// seen by every reader.
        /// </summary>
        public StaticVR_ModelInfo(Vector2 size, Vector2 spaceBetweenCenters)
        {
            Size = size;
            GapBetweenCenters = spaceBetweenCenters;
        }

        public static void SetStaticVRInfo()
        {
            Size = staticVRSize;
            GapBetweenCenters = staticVRGap;
        }

        public static void SetMotionVRInfo()
        {
            Size = motionVRSize;
            GapBetweenCenters = motionVRGap;
        }        
    }
}
