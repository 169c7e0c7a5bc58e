/*
 * Holds one reading of a platform's four corner load values with a timestamp. It can be built
 * empty, from raw values, as a copy, or from a list of hex strings. The operators combine readings
 * corner by corner and treat a null operand as an all-zero reading, which StaticVR_Inputs relies
 * on when subtracting a baseline. Every operator result gets a fresh DateTime.Now timestamp rather
 * than keeping either operand's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.PlatformPackage.StaticVR
{
    [System.Serializable]
    public class TickInformation
    {
        /// <summary>
        /// Local time of construction unless passed in. GetInformationAge measures from it.
        /// </summary>
        public DateTime receptionTime;
        public float value_FrontLeft;
        public float value_FrontRight;
        public float value_RearLeft;
        public float value_RearRight;

        public TickInformation()
        {
            receptionTime = DateTime.Now;
            value_FrontLeft = 0;
            value_FrontRight = 0;
            value_RearLeft = 0;
            value_RearRight = 0;
        }
        public TickInformation(float value_FrontLeft, float value_FrontRigth, float value_RearLeft, float value_RearRigth)
        {
            receptionTime = DateTime.Now;
            this.value_FrontLeft = value_FrontLeft;
            this.value_FrontRight = value_FrontRigth;
            this.value_RearLeft = value_RearLeft;
            this.value_RearRight = value_RearRigth;
        }

        public TickInformation(DateTime receptionTime, float value_FrontLeft, float value_FrontRigth, float value_RearLeft, float value_RearRigth)
        {
            this.receptionTime = receptionTime;
            this.value_FrontLeft = value_FrontLeft;
            this.value_FrontRight = value_FrontRigth;
            this.value_RearLeft = value_RearLeft;
            this.value_RearRight = value_RearRigth;
        }
        public TickInformation(TickInformation tickInformation)
        {
            this.receptionTime = tickInformation.receptionTime;
            this.value_FrontLeft = tickInformation.value_FrontLeft;
            this.value_FrontRight = tickInformation.value_FrontRight;
            this.value_RearLeft = tickInformation.value_RearLeft;
            this.value_RearRight = tickInformation.value_RearRight;
        }
        /// <summary>
        /// Each corner takes three consecutive entries, joined and parsed as one hexadecimal
        /// integer, then divided by 10000. For example, entries "00","27","10" give 0x002710 =
        /// 10000, which becomes 1.0. Indices 5 to 16 are read, so the list needs at least 17 items
        /// or GetRange throws.
        /// </summary>
        public TickInformation(List<string> hexList)
        {
            receptionTime = DateTime.Now;

            // Get the 4 corner push values in KG and hex.
            value_FrontLeft = (float)(GetValueFromInformation(hexList, 14, 3)) / 10000.0f;
            value_FrontRight = (float)(GetValueFromInformation(hexList, 11, 3)) / 10000.0f;
            value_RearLeft = (float)(GetValueFromInformation(hexList, 5, 3)) / 10000.0f;
            value_RearRight = (float)(GetValueFromInformation(hexList, 8, 3)) / 10000.0f;
        }

        /// <summary>
        /// Joins count entries starting at startIndex into one string, so their digits are read as
        /// one contiguous hex number. A non-hex entry makes int.Parse throw FormatException.
        /// </summary>
        private int GetValueFromInformation(List<string> information, int startIndex, int count)
        {

            return int.Parse(string.Join("", information.GetRange(startIndex, count)), System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// Seconds elapsed since receptionTime, measured against the current local clock.
        /// </summary>
        public float GetInformationAge()
        {
            return (float)(DateTime.Now - (receptionTime)).TotalSeconds;
        }

        /// <summary>
        /// A null on either side yields a zero reading instead of throwing.
        /// </summary>
        public static TickInformation operator +(TickInformation t, TickInformation u)
        {
            if (t == null || u == null)
            {
                return new TickInformation();
            }
            return new TickInformation(t.value_FrontLeft + u.value_FrontLeft, t.value_FrontRight + u.value_FrontRight, t.value_RearLeft + u.value_RearLeft, t.value_RearRight + u.value_RearRight);
        }
        public static TickInformation operator -(TickInformation t, TickInformation u)
        {
            if (t == null || u == null)
            {
                return new TickInformation();
            }
            return new TickInformation(t.value_FrontLeft - u.value_FrontLeft, t.value_FrontRight - u.value_FrontRight, t.value_RearLeft - u.value_RearLeft, t.value_RearRight - u.value_RearRight);
        }
        public static TickInformation operator *(TickInformation t, float n)
        {
            if (t == null)
            {
                return new TickInformation();
            }
            return new TickInformation(t.value_FrontLeft * n, t.value_FrontRight * n, t.value_RearLeft * n, t.value_RearRight * n);
        }
        /// <summary>
        /// Division multiplies by the reciprocal. An n of zero gives infinite or NaN corner values
        /// rather than an exception.
        /// </summary>
        public static TickInformation operator /(TickInformation t, float n)
        {
            if (t == null)
            {
                return new TickInformation();
            }
            return t * (1.0f / n);
        }
        /// <summary>
        /// Mirrors the other multiply so a scalar can be written on either side.
        /// </summary>
        public static TickInformation operator *(float n, TickInformation t)
        {
            if (t == null)
            {
                return new TickInformation();
            }
            return new TickInformation(t.value_FrontLeft * n, t.value_FrontRight * n, t.value_RearLeft * n, t.value_RearRight * n);
        }

        public override string ToString()
        {
            return ("TickInformation{" + value_FrontLeft + "," + value_FrontRight + "," + value_RearLeft + "," + value_RearRight + "}");
        }
    }
}
