/*
 * Drives a four-cylinder motion platform over a serial port. StartPlatform opens and configures
 * the port, sends a power-cap frame, then ramps every cylinder from zero to a fixed value over
 * five seconds. After that, SendModifierToPlatform turns each pitch/roll/heave input into four
 * cylinder lengths, then four 16-bit logical values, then one checksummed frame. StopPlatform
 * ramps back to zero and closes the port. Every value frame goes through SendLogicalValues, which
 * applies the security clamp and a CRC-16/XMODEM checksum before SendHexToPlatform writes the
 * bytes. _wantedLogicalModifiers keeps the last modifiers sent so the stop ramp can begin from
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO.Ports;
using System.Linq;

namespace LorreNix.PlatformPackage.MotionVR
{
    /// <summary>
    /// The system created to drive Platform System 5MP
    /// </summary>
    [System.Serializable]
    public class MotionVR_System_P5MP : MotionVR_System
    {
        /// <summary>
        /// Stroke range used by GetCylindersLength: with the defaults the neutral length is (20 +
        /// 5) / 2 = 12.5 and the full travel is 15. GetCylinderLogicalValues divides by
        /// cylinderLengthMax alone, so length 5 maps to t = 0.25 of the logical range, not 0.
        /// </summary>
        public float cylinderLengthMin = 5, cylinderLengthMax = 20;

        /// <summary>
        /// Fraction of the 0..65535 range left usable by GetSecurityClampedValue, with half of the
        /// remainder cut at each end; 0.95 keeps 1638..63896.
        /// </summary>
        [Range(0f, 1f)] public float securityPercentage = 0.95f;

        /// <summary>
        /// Created by OpenSerialPort and written by SendHexToPlatform; any write exception,
        /// including one from a port that was never created, is caught and logged there.
        /// </summary>
        private SerialPort _serialPort;

        /// <summary>
        /// This is an iterator, so nothing runs until the coroutine is first advanced.
        /// isPlatformInitialized is set even when the port failed to open, so anything polling it,
        /// such as the controller's WaitForMotionVRInit, stops waiting either way.
        /// </summary>
        internal override System.Collections.IEnumerator StartPlatform()
        {
            isPlatformStarted = OpenSerialPort();

            isPlatformConnected = isPlatformStarted;

            int minLogicalValue = 0;
            // Rounds to 40959, the level every cylinder is ramped to and held at when start-up
            // ends.
            int maxLogicalValue = Mathf.RoundToInt(40959.375f);
            int logicalValue = 0;

            isPlatformInitializing = true;

            if (isPlatformStarted)
            {
                float time = 0;
                float duration = 5f;

                // Time is advanced before the test, so the first frame already has t = deltaTime /
                // 5 and the loop ends before t reaches 1.
                while ((time += Time.deltaTime) < duration)
                {
                    // Example: at 2.5 s, t = 0.5 and IntegerLerp(0, 40959, 0.5) rounds 20479.5 to
                    // 20480. Early values below the security floor are raised to it by
                    // SendLogicalValues.
                    logicalValue = IntegerLerp(minLogicalValue, maxLogicalValue, time / duration);
                    SendLogicalValues(new int[] { logicalValue, logicalValue, logicalValue, logicalValue });
                    yield return new WaitForEndOfFrame();
                }

                // Sends the exact target once, because the loop's last frame used a t below 1.
                SendLogicalValues(new int[] { maxLogicalValue, maxLogicalValue, maxLogicalValue, maxLogicalValue });
            }

            isPlatformInitialized = true;
            isPlatformInitializing = false;
            // The manager is marked active only if the port opened.
            MotionVR_Manager.instance.isActive = isPlatformStarted;

            yield return null;
        }

        internal override System.Collections.IEnumerator StopPlatform(bool leaveOnStop)
        {
            // Rebuilds the last frame sent by SendModifierToPlatform, using the same InvertedRoll
            // → lengths → logical chain, so each cylinder ramps down from where it stands rather
            // than jumping.
            var currentLogicalValue = GetCylinderLogicalValues(GetCylindersLength(_wantedLogicalModifiers.InvertedRoll()));
            var targetLogicalValue = 0;

            isPlatformInitializing = true;

            if (isPlatformStarted)
            {
                float time = 0;
                float duration = 5f;

                while ((time += Time.deltaTime) < duration)
                {
                    // Each cylinder moves from its own start value toward 0 at the same rate, so
                    // all four reach the target together.
                    SendLogicalValues(new int[] { IntegerLerp(currentLogicalValue[0], targetLogicalValue, time / duration), IntegerLerp(currentLogicalValue[1], targetLogicalValue, time / duration), IntegerLerp(currentLogicalValue[2], targetLogicalValue, time / duration), IntegerLerp(currentLogicalValue[3], targetLogicalValue, time / duration) });
                    yield return new WaitForEndOfFrame();
                }

                SendLogicalValues(new int[] { targetLogicalValue, targetLogicalValue, targetLogicalValue, targetLogicalValue });
            }

            // The port is closed only after the final zero frame has been written.
            if (_serialPort != null && _serialPort.IsOpen)
            {
                Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Close serial port " + _serialPort.PortName);
                _serialPort.Close();
            }

            isPlatformStarted = false;
            isPlatformConnected = false;
            MotionVR_Manager.instance.isActive = isPlatformStarted;

            isPlatformInitializing = false;
            isPlatformInitialized = false;

            // Quits only after every flag is reset and the port is closed.
            if (leaveOnStop)
            {
                Application.Quit();
            }

            yield return null;
        }

        /// <summary>
        /// Synchronous counterpart of StopPlatform: it sends one all-zero frame with no ramp and
        /// does not touch isPlatformInitializing.
        /// </summary>
        internal override void StopPlatformEditor()
        {
            SendLogicalValues(new int[] { 0, 0, 0, 0 });

            if (_serialPort != null && _serialPort.IsOpen)
            {
                Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Close serial port " + _serialPort.PortName);
                _serialPort.Close();
            }

            isPlatformStarted = false;
            isPlatformConnected = false;
            MotionVR_Manager.instance.isActive = isPlatformStarted;

            isPlatformInitialized = false;
        }

        /// <summary>
        /// Mathf.Lerp clamps t to 0..1, so t values outside that range return a or b.
        /// </summary>
        private int IntegerLerp(int a, int b, float t)
        {
            return Mathf.RoundToInt(Mathf.Lerp(a, b, t));
        }

        /// <summary>
        /// Input is ignored until the port is open. Only modifiers that are actually sent are
        /// stored, which is what StopPlatform ramps down from.
        /// </summary>
        internal override void SendModifierToPlatform(LogicalModifiers logicalModifiers)
        {
            if (isPlatformStarted)
            {
                _wantedLogicalModifiers = logicalModifiers;
                var lengths = GetCylindersLength(_wantedLogicalModifiers.InvertedRoll());
                var logicalValues = GetCylinderLogicalValues(lengths);
                SendLogicalValues(logicalValues);
            }
        }

        #region PlatformSpecific

        /// <summary>
        /// TryOpenSerialPort
        /// </summary>
        /// <returns>false if unsuccessed</returns>
        private bool OpenSerialPort(float? customPowerCap = null)
        {
            // A COMIndex of zero or below, including the settings default of -1, fails before any
            // port object is made.
            if (MotionVR_Manager.GetUserSettings().COMIndex <= 0)
            {
                Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> Can't open port " + MotionVR_Manager.GetUserSettings().COMIndex);
                return false;
            }

            // For COMIndex 3 this gives \\.\COM3; the Windows device-namespace prefix also lets
            // port numbers of 10 and above open.
            string portStr = @"\\.\COM" + MotionVR_Manager.GetUserSettings().COMIndex;

            _serialPort = new SerialPort(portStr);
            _serialPort.BaudRate = 19200;
            _serialPort.DataBits = 8;
            _serialPort.Parity = Parity.None;
            _serialPort.StopBits = StopBits.Two;
            _serialPort.RtsEnable = true;
            _serialPort.Handshake = Handshake.None;
            _serialPort.DtrEnable = true;

            try
            {
                Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Trying to open serial port " + portStr);
                _serialPort.Open();

                // Checks the result of Open as well as catching its exceptions, so both failure
                // paths report false.
                if (!_serialPort.IsOpen)
                {
                    Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Can't open serial port " + portStr);
                    return false;
                }

                Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Serial port opened!");

                // The power-cap frame goes out right after opening and before any value frame.
                // StartPlatform passes no cap, so the cap is 1.
                SendInitialisationString(customPowerCap);

                return true;
            }
            catch (Exception exception)
            {
                Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> " + exception.Message);

                return false;
            }
        }

        /// <summary>
        /// Clamps to one unsigned 16-bit value and formats it as four uppercase hex digits; 1638
        /// gives "0666", 70000 gives "FFFF" and -5 gives "0000".
        /// </summary>
        private string IntToHex4(int value)
        {
            return Mathf.Clamp(value, 0, 65535).ToString("X4");
        }

        /// <summary>
        /// Send Init string to platform
        /// </summary>
        /// <param name="customPowerCap">[0.01 - 1]</param>
        private void SendInitialisationString(float? customPowerCap)
        {
            float powerCap = 1f;
            if (customPowerCap != null)
                powerCap = (float)customPowerCap;
            // Example: a cap of 0.5 gives RoundToInt(32767.5) = 32768, which is "8000". The 0.01
            // floor gives 655, which is "028F".
            powerCap = Mathf.Clamp(powerCap, 0.01f, 1f);

            string powerCapInHex = IntToHex4(Mathf.RoundToInt(65535 * powerCap));

            // The spaces are uneven, but Get_CRC_16_CCITT_XMODEM strips spaces, so only the hex
            // digit order matters. The checksum covers the first ten bytes and excludes the
            // trailing pair.
            var crc16Char = Get_CRC_16_CCITT_XMODEM("AA 01 04" + powerCapInHex.Substring(0, 2) + powerCapInHex.Substring(2, 2) + "00 00 00 00 00");

            SendHexToPlatform(new string[] { "AA", "01", "04", powerCapInHex.Substring(0, 2), powerCapInHex.Substring(2, 2), "00", "00", "00", "00", "00", crc16Char.Substring(0, 2), crc16Char.Substring(2, 2), "55", "00" });

            Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Serial port configured (powerCap:" + powerCap + ")");
        }

        /// <summary>
        /// The sign columns give per-cylinder directions. For pitch, cylinders 0 and 1 move
        /// opposite to 2 and 3; for roll, 0 and 3 move opposite to 1 and 2. Zero modifiers leave
        /// all four at the neutral length.
        /// </summary>
        private float[] GetCylindersLength(LogicalModifiers logicalModifiers)
        {
            float[] cylindersLengths = new float[4];

            float middleLength = (cylinderLengthMax + cylinderLengthMin) / 2f;
            float distanceMax = cylinderLengthMax - cylinderLengthMin;

            float[,] signsMatrix = new float[,] { { -1, -1, 1, 1 }, { 1, -1, -1, 1 } };

            for (int i = 0; i < cylindersLengths.Length; i++)
            {
                cylindersLengths[i] = GetCylinderLength(middleLength, distanceMax, logicalModifiers, signsMatrix[0, i], signsMatrix[1, i]);
            }

            return cylindersLengths;
        }

        private float GetCylinderLength(float middleLength, float distanceMax, LogicalModifiers modifiers, float signPitch, float signRoll)
        {
            // Scaling by distanceMax / tan(max angle) makes a modifier of ±1 add exactly
            // ±distanceMax/2; with the defaults, pitch 1 moves a cylinder from 12.5 to 20 or 5.
            // Values in between follow the tangent, not a straight line. Heave adds heave × 7.5,
            // and sums past the ends clamp, so pitch 1 with heave 1 gives 27.5, clamped to 20.
            var pitchDist = distanceMax / Mathf.Tan(motionVR_Settings.MAX_PITCH_AMPLITUDE * Mathf.Deg2Rad);
            var rollDist = distanceMax / Mathf.Tan(motionVR_Settings.MAX_ROLL_AMPLITUDE * Mathf.Deg2Rad);

            return Mathf.Clamp(middleLength + signPitch * pitchDist * Mathf.Tan(motionVR_Settings.MAX_PITCH_AMPLITUDE * modifiers.Pitch * Mathf.Deg2Rad) / 2 + signRoll * rollDist * Mathf.Tan(motionVR_Settings.MAX_ROLL_AMPLITUDE * modifiers.Roll * Mathf.Deg2Rad) / 2 + modifiers.Heave * distanceMax / 2, cylinderLengthMin, cylinderLengthMax);
        }

        /// <summary>
        /// With the defaults, the neutral length 12.5 gives t = 0.625 between MIN_LOGICAL_VALUE and
        /// MAX_LOGICAL_VALUE. Lerp clamps t, so lengths above cylinderLengthMax cannot overshoot.
        /// </summary>
        private int[] GetCylinderLogicalValues(float[] cylinderLengths)
        {
            int[] logicalValues = new int[cylinderLengths.Length];

            for (int i = 0; i < cylinderLengths.Length; i++)
            {
                logicalValues[i] = Mathf.RoundToInt(Mathf.Lerp(motionVR_Settings.MIN_LOGICAL_VALUE, motionVR_Settings.MAX_LOGICAL_VALUE, cylinderLengths[i] / cylinderLengthMax));
            }

            return logicalValues;
        }

        /// <summary>
        /// The frame is "AA 02", then each value as a high byte and a low byte, then the CRC high
        /// and low bytes, then "55 00"; four values make 14 bytes. The checksum is computed before
        /// it and the trailer are appended, so it covers only the header and values.
        /// </summary>
        private void SendLogicalValues(int[] logicialValues)
        {
            List<string> sendHex = new List<string>() { "AA", "02" };

            for (int i = 0; i < logicialValues.Length; i++)
            {
                string logicalValueHex = IntToHex4(GetSecurityClampedValue(logicialValues[i]));

                sendHex.Add(logicalValueHex.Substring(0, 2));
                sendHex.Add(logicalValueHex.Substring(2, 2));
            }

            string crc16Char = Get_CRC_16_CCITT_XMODEM(string.Join(" ", sendHex));

            sendHex.Add(crc16Char.Substring(0, 2));
            sendHex.Add(crc16Char.Substring(2, 2));
            sendHex.Add("55");
            sendHex.Add("00");

            SendHexToPlatform(sendHex.ToArray());
        }

        private int GetSecurityClampedValue(int value)
        {
            // With 0.95, security = 0.025, so values are clamped to 1638.375..63896.625 and
            // floored to 1638..63896. At 1 the whole range passes; at 0 every value becomes 32767.
            float security = (1f - securityPercentage) / 2f;
            return Mathf.FloorToInt(Mathf.Clamp(value, security * 65535, (1f - security) * 65535));
        }

        /// <summary>
        /// A failed write is logged and that frame is dropped; nothing is retried or queued.
        /// </summary>
        private void SendHexToPlatform(string[] hex)
        {
            byte[] bytes = GetBytesFromHex(hex);

            try
            {
                _serialPort.Write(bytes, 0, bytes.Length);
            }
            catch (Exception exception)
            {
                Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> Can't send message : " + exception.Message);
            }
        }

        private byte[] GetBytesFromHex(string[] Hex)
        {
            byte[] bytes = new byte[Hex.Length];
            for (int i = 0; i < Hex.Length; i++)
            {
                bytes[i] = Convert.ToByte(Hex[i], 16);
            }
            return bytes;
        }

        #region UTILITY

        /// <summary>
        /// Calculate CRC from hexa
        /// </summary>
        /// <param name="hexaString"></param>
        /// <returns>Hexa Checksum : Example "C227"</returns>
        public static string Get_CRC_16_CCITT_XMODEM(string hexaString)
        {
            // Hex digits are read in pairs from even offsets; an odd count of digits makes the
            // last Substring throw.
            hexaString = hexaString.Replace(" ", "");
            byte[] data = Enumerable.Range(0, hexaString.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hexaString.Substring(x, 2), 16)).ToArray();

            ushort crc;
            ushort temp;
            // The 256-entry lookup table for polynomial 0x1021, processed MSB first, is rebuilt on
            // every call; with a start value of 0 this is the XMODEM variant.
            ushort[] crcTable = new ushort[256];

            for (int i = 0; i < crcTable.Length; ++i)
            {
                crc = 0;
                temp = (ushort)(i << 8);

                for (byte j = 0; j < 8; ++j)
                {
                    if (((crc ^ temp) & 0x8000) != 0)
                    {
                        crc = (ushort)((crc << 1) ^ 0x1021);
                    }
                    else
                    {
                        crc <<= 1;
                    }

                    temp <<= 1;
                }

                crcTable[i] = crc;
            }

            crc = 0;

            for (int i = 0; i < data.Length; ++i)
            {
                // Indexes the table with the CRC's high byte XORed with the next data byte. The
                // ushort cast drops bits shifted past 16.
                crc = (ushort)((crc << 8) ^ crcTable[(crc >> 8) ^ (0xff & data[i])]);
            }

            // Callers split these four digits into the high byte and the low byte of the frame.
            return crc.ToString("X4");
        }

        #endregion

        #endregion
    }
}
