/*
 * Holds pitch, roll and heave as floats kept in [-1, 1] by the lower-case properties, with helpers
 * to blend two sets, mirror roll and map roll and pitch to a 2D point. The constructor and Lerp go
 * through those properties, so their results are clamped, but the capitalised public fields can be
 * written directly with no clamp.
 */
using UnityEngine;

namespace LorreNix.PlatformPackage
{
    [System.Serializable]
    public class LogicalModifiers
    {
        public float Pitch;
        public float Roll;
        public float Heave;

        public LogicalModifiers (float pitch, float roll, float heave)
        {
            // Going through the properties clamps the input, so new LogicalModifiers(2, 0, 0)
            // stores Pitch 1.
            this.pitch = pitch;
            this.roll = roll;
            this.heave = heave;
        }

        public float pitch
        {
            get => Pitch;
            set => Pitch = Mathf.Clamp(value, -1, 1);
        }

        internal Vector2 ToVector2()
        {
            // X carries roll and Y carries pitch.
            return new Vector2(roll, pitch);
        }

        internal Vector2 ToNormalizedVector2()
        {
            // Maps each axis from [-1, 1] to [0, 1]; roll -1 and pitch 0.5 give (0, 0.75).
            return (ToVector2() + Vector2.one)/2;
        }

        public float roll
        {
            get => Roll;
            set => Roll = Mathf.Clamp(value, -1, 1);
        }

        public float heave
        {
            get => Heave;
            set => Heave = Mathf.Clamp(value, -1, 1);
        }

        /// <summary>
        /// Both build a fresh instance on each access, so a caller can modify the result without
        /// affecting anyone else.
        /// </summary>
        public static LogicalModifiers Center => new LogicalModifiers(0, 0, 0);
        public static LogicalModifiers Zero => new LogicalModifiers(0, 0, 0);

        /// <summary>
        /// Mathf.Lerp clamps t to [0, 1], so t = 1.5 yields the destination values.
        /// </summary>
        public static LogicalModifiers Lerp(LogicalModifiers origin, LogicalModifiers destination, float t)
        {
            return new LogicalModifiers(
                Mathf.Lerp(origin.pitch, destination.pitch, t),
                Mathf.Lerp(origin.roll, destination.roll, t),
                Mathf.Lerp(origin.heave, destination.heave, t)
                );
        }

        public LogicalModifiers InvertedRoll()
        {
            return new LogicalModifiers(
                Pitch,
                -Roll, 
                Heave
            );
        }

        public override string ToString()
        {
            return $"LogicalModifiers{{Pitch:{Pitch};Roll:{Roll};Heave:{Heave}}}";
        }
    }
}
