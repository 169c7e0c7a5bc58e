/*
 * Extension methods read a rotation quaternion and a translation vector out of a Matrix4x4.
 */
using UnityEngine;
using static UnityEngine.Mathf;

namespace LIV.SDK.Unity
{
    public static class Extensions
    {
        #region Rotation Extension

        /// <summary>
        /// Unity's Sign returns 1 for zero, so a zero signval gives a positive result.
        /// </summary>
        private static float _copysign(float sizeval, float signval)
        {
            if (Sign(signval) == 1)
                return Abs(sizeval);
            else
                return -Abs(sizeval);
        }

        public static Quaternion GetRotation(this Matrix4x4 matrix)
        {
            Quaternion rot = new Quaternion();
            // Magnitudes come from the diagonal, and Max(0, …) keeps rounding from passing a
            // negative value to Sqrt; for the identity matrix, w = sqrt(4)/2 = 1 and x, y, z = 0.
            rot.w = Sqrt(Max(0, 1 + matrix.m00 + matrix.m11 + matrix.m22)) / 2;
            rot.x = Sqrt(Max(0, 1 + matrix.m00 - matrix.m11 - matrix.m22)) / 2;
            rot.y = Sqrt(Max(0, 1 - matrix.m00 + matrix.m11 - matrix.m22)) / 2;
            rot.z = Sqrt(Max(0, 1 - matrix.m00 - matrix.m11 + matrix.m22)) / 2;
            // Signs of x, y and z come from the off-diagonal differences.
            rot.x = _copysign(rot.x, matrix.m21 - matrix.m12);
            rot.y = _copysign(rot.y, matrix.m02 - matrix.m20);
            rot.z = _copysign(rot.z, matrix.m10 - matrix.m01);
            return rot;
        }

        #endregion

        #region Position Extension

        public static Vector3 GetPosition(this Matrix4x4 matrix)
        {
            float x = matrix.m03;
            float y = matrix.m13;
            float z = matrix.m23;
            return new Vector3(x, y, z);
        }

        #endregion
    }
}
