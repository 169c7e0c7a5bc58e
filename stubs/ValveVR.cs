// Stand-in for the SteamVR Unity plugin and its OpenVR API (namespace Valve.VR): the runtime that
// reports the headset, controllers and trackers. It holds only the members the project calls
// (OpenVR.System's GetStringTrackedDeviceProperty and IsTrackedDeviceConnected, the property and
// error enums, SteamVR_TrackedObject, SteamVR_Behaviour_Pose), plus DevicesFile, the stand-in's
// own input.
//
// The devices come from a text file that the user writes and may change while the game runs.
// Its path is DevicesFile.Path: the STEAMVR_DEVICES environment variable, else "devices.txt" in the
// working directory. It is reread whenever its write time or length changes (checked at each
// query); a missing file means no devices. One device slot a line:
//
//   # comment (also after a line's fields)
//   <slot> key=value key=value ...
//
//   slot       0 to 63 (SteamVR's slots; the project scans 0 to 15). Unlisted slots are empty.
//   model=     render model name (Prop_RenderModelName_String), e.g. generic_hmd,
//              {htc}vr_tracker_vive_1_0; no spaces.
//   serial=    serial number (Prop_SerialNumber_String), e.g. LHR-12345678; no spaces.
//   connected= 1/0 or true/false, default 1. A disconnected slot keeps its model and serial, as
//              SteamVR keeps a device it has seen.
//   pos=x,y,z  position in metres, in Unity's axes (y up), default 0,0,0.
//   rot=x,y,z  rotation as Euler angles in degrees (Quaternion.Euler), default 0,0,0;
//   quat=x,y,z,w  or the rotation as a quaternion.
//   role=      the SteamVR_Input_Sources whose pose this device gives (Head, LeftHand, RightHand,
//              Waist, ...). Slot 0, the headset's slot in OpenVR, is Head unless it says otherwise.
//
// Example:
//   0 model=generic_hmd serial=HMD-0001 pos=0,1.7,0
//   2 model={htc}vr_tracker_vive_1_0 serial=LHR-0002 pos=0,1.1,-0.2 rot=0,0,20
//   3 model={htc}vr_tracker_vive_1_0 serial=LHR-0003 connected=0
//
// SteamVR_TrackedObject (by slot) and SteamVR_Behaviour_Pose (by role) set their transform's
// localPosition/localRotation from their device's pose in Update while it is connected, and keep
// isValid (and isActive for the pose) from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Valve.VR
{
    public enum ETrackedDeviceProperty
    {
        Prop_Invalid = 0,
        Prop_TrackingSystemName_String = 1000,
        Prop_ModelNumber_String = 1001,
        Prop_SerialNumber_String = 1002,
        Prop_RenderModelName_String = 1003,
    }

    public enum ETrackedPropertyError
    {
        TrackedProp_Success = 0,
        TrackedProp_WrongDataType = 1,
        TrackedProp_WrongDeviceClass = 2,
        TrackedProp_BufferTooSmall = 3,
        TrackedProp_UnknownProperty = 4,
        TrackedProp_InvalidDevice = 5,
        TrackedProp_CouldNotContactServer = 6,
        TrackedProp_ValueNotProvidedByDevice = 7,
    }

    public enum SteamVR_Input_Sources
    {
        Any,
        LeftHand,
        RightHand,
        LeftFoot,
        RightFoot,
        LeftShoulder,
        RightShoulder,
        Waist,
        Chest,
        Head,
        Gamepad,
        Camera,
        Keyboard,
        Treadmill,
    }

    public class OpenVR
    {
        public const uint k_unMaxTrackedDeviceCount = 64;
        public const uint k_unTrackedDeviceIndex_Hmd = 0;
        public const uint k_unTrackedDeviceIndexInvalid = 0xFFFFFFFF;

        private static readonly CVRSystem system = new CVRSystem();

        /// <summary>The runtime's system interface; always there in the stand-in.</summary>
        public static CVRSystem System
        {
            get { return system; }
        }
    }

    public class CVRSystem
    {
        /// <summary>
        /// Copies a string property of a device into pchValue and returns its size in characters
        /// with the terminating null, or 0 when there is none. When the buffer is too small the
        /// size needed is returned, the buffer is left alone and the error says so.
        /// </summary>
        public uint GetStringTrackedDeviceProperty(uint unDeviceIndex, ETrackedDeviceProperty prop, StringBuilder pchValue, uint unBufferSize, ref ETrackedPropertyError pError)
        {
            DevicesFile.Device device = DevicesFile.Get(unDeviceIndex);
            if (device == null)
            {
                pError = ETrackedPropertyError.TrackedProp_InvalidDevice;
                return 0;
            }
            string value;
            switch (prop)
            {
                case ETrackedDeviceProperty.Prop_RenderModelName_String:
                    value = device.Model;
                    break;
                case ETrackedDeviceProperty.Prop_SerialNumber_String:
                    value = device.Serial;
                    break;
                default:
                    pError = ETrackedPropertyError.TrackedProp_UnknownProperty;
                    return 0;
            }
            if (string.IsNullOrEmpty(value))
            {
                pError = ETrackedPropertyError.TrackedProp_ValueNotProvidedByDevice;
                return 0;
            }
            uint size = (uint)value.Length + 1;
            if (pchValue == null || unBufferSize < size)
            {
                pError = ETrackedPropertyError.TrackedProp_BufferTooSmall;
                return size;
            }
            pchValue.Length = 0;
            pchValue.Append(value);
            pError = ETrackedPropertyError.TrackedProp_Success;
            return size;
        }

        public bool IsTrackedDeviceConnected(uint unDeviceIndex)
        {
            DevicesFile.Device device = DevicesFile.Get(unDeviceIndex);
            return device != null && device.Connected;
        }
    }

    /// <summary>
    /// The stand-in's input: the device slots read from the devices file (format at the top of
    /// this file). Not part of SteamVR.
    /// </summary>
    public static class DevicesFile
    {
        public const string EnvironmentVariable = "STEAMVR_DEVICES";
        public const string DefaultPath = "devices.txt";

        public class Device
        {
            public int Slot;
            public string Model = "";
            public string Serial = "";
            public bool Connected = true;
            public Vector3 Position = Vector3.zero;
            public Quaternion Rotation = Quaternion.identity;
            /// <summary>The input source whose pose the device gives, or null for none.</summary>
            public SteamVR_Input_Sources? Role;
        }

        private static readonly object gate = new object();
        private static string path;
        private static string loadedPath;
        private static DateTime loadedWriteTime;
        private static long loadedLength = -1;
        private static Device[] slots = new Device[OpenVR.k_unMaxTrackedDeviceCount];

        /// <summary>The devices file; setting it (null for the default) reads the new file.</summary>
        public static string Path
        {
            get
            {
                if (path == null)
                {
                    string fromEnvironment = Environment.GetEnvironmentVariable(EnvironmentVariable);
                    return string.IsNullOrEmpty(fromEnvironment) ? DefaultPath : fromEnvironment;
                }
                return path;
            }
            set
            {
                lock (gate)
                {
                    path = value;
                    loadedPath = null;
                }
            }
        }

        /// <summary>Reads the file again now, even if its write time and length are unchanged.</summary>
        public static void Reload()
        {
            lock (gate)
            {
                loadedPath = null;
                Refresh();
            }
        }

        /// <summary>The device in a slot, or null for an empty or out-of-range slot.</summary>
        public static Device Get(uint index)
        {
            lock (gate)
            {
                Refresh();
                return index < slots.Length ? slots[index] : null;
            }
        }

        /// <summary>The first connected device giving the pose of this input source (Any: any role).</summary>
        public static Device FindByRole(SteamVR_Input_Sources source)
        {
            lock (gate)
            {
                Refresh();
                foreach (Device device in slots)
                {
                    if (device != null && device.Connected && device.Role.HasValue
                        && (source == SteamVR_Input_Sources.Any || device.Role.Value == source))
                    {
                        return device;
                    }
                }
                return null;
            }
        }

        private static void Refresh()
        {
            string current = Path;
            string fullPath = System.IO.Path.GetFullPath(current);
            var info = new FileInfo(fullPath);
            bool exists = info.Exists;
            DateTime writeTime = exists ? info.LastWriteTimeUtc : DateTime.MinValue;
            long length = exists ? info.Length : -1;
            if (loadedPath == fullPath && writeTime == loadedWriteTime && length == loadedLength)
            {
                return;
            }
            string[] lines;
            if (exists)
            {
                try
                {
                    using (var stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (var reader = new StreamReader(stream))
                    {
                        lines = reader.ReadToEnd().Split('\n');
                    }
                }
                catch (IOException)
                {
                    return; // being written: keep the last table and read again at the next query
                }
                catch (UnauthorizedAccessException)
                {
                    return;
                }
            }
            else
            {
                lines = new string[0];
            }
            slots = Parse(lines, fullPath);
            loadedPath = fullPath;
            loadedWriteTime = writeTime;
            loadedLength = length;
        }

        private static Device[] Parse(string[] lines, string fileName)
        {
            var table = new Device[OpenVR.k_unMaxTrackedDeviceCount];
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n];
                int comment = line.IndexOf('#');
                if (comment >= 0)
                {
                    line = line.Substring(0, comment);
                }
                string[] fields = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 0)
                {
                    continue;
                }
                try
                {
                    Device device = ParseLine(fields);
                    table[device.Slot] = device;
                }
                catch (FormatException e)
                {
                    Debug.LogWarning("[SteamVR stand-in] " + fileName + " line " + (n + 1) + " skipped: " + e.Message);
                }
            }
            return table;
        }

        private static Device ParseLine(string[] fields)
        {
            int slot;
            if (!int.TryParse(fields[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out slot)
                || slot < 0 || slot >= OpenVR.k_unMaxTrackedDeviceCount)
            {
                throw new FormatException("slot \"" + fields[0] + "\" is not a number from 0 to " + (OpenVR.k_unMaxTrackedDeviceCount - 1));
            }
            var device = new Device { Slot = slot };
            if (slot == OpenVR.k_unTrackedDeviceIndex_Hmd)
            {
                device.Role = SteamVR_Input_Sources.Head;
            }
            for (int i = 1; i < fields.Length; i++)
            {
                int equal = fields[i].IndexOf('=');
                if (equal <= 0)
                {
                    throw new FormatException("\"" + fields[i] + "\" is not key=value");
                }
                string key = fields[i].Substring(0, equal).ToLowerInvariant();
                string value = fields[i].Substring(equal + 1);
                switch (key)
                {
                    case "model":
                        device.Model = value;
                        break;
                    case "serial":
                        device.Serial = value;
                        break;
                    case "connected":
                        device.Connected = ParseBool(value);
                        break;
                    case "pos":
                        float[] p = ParseFloats(value, 3);
                        device.Position = new Vector3(p[0], p[1], p[2]);
                        break;
                    case "rot":
                        float[] e = ParseFloats(value, 3);
                        device.Rotation = Quaternion.Euler(e[0], e[1], e[2]);
                        break;
                    case "quat":
                        float[] q = ParseFloats(value, 4);
                        device.Rotation = new Quaternion(q[0], q[1], q[2], q[3]);
                        break;
                    case "role":
                        SteamVR_Input_Sources role;
                        if (value == "" || value.Equals("none", StringComparison.OrdinalIgnoreCase))
                        {
                            device.Role = null;
                        }
                        else if (Enum.TryParse(value, true, out role) && Enum.IsDefined(typeof(SteamVR_Input_Sources), role))
                        {
                            device.Role = role;
                        }
                        else
                        {
                            throw new FormatException("unknown role \"" + value + "\"");
                        }
                        break;
                    default:
                        throw new FormatException("unknown key \"" + key + "\"");
                }
            }
            return device;
        }

        private static bool ParseBool(string value)
        {
            switch (value.ToLowerInvariant())
            {
                case "1":
                case "true":
                case "yes":
                    return true;
                case "0":
                case "false":
                case "no":
                    return false;
            }
            throw new FormatException("\"" + value + "\" is not 1/0 or true/false");
        }

        private static float[] ParseFloats(string value, int count)
        {
            string[] parts = value.Split(',');
            if (parts.Length != count)
            {
                throw new FormatException("\"" + value + "\" needs " + count + " numbers separated by commas");
            }
            var numbers = new float[count];
            for (int i = 0; i < count; i++)
            {
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
                {
                    throw new FormatException("\"" + parts[i] + "\" is not a number");
                }
            }
            return numbers;
        }
    }

    /// <summary>A transform that follows one device slot, chosen by index.</summary>
    public class SteamVR_TrackedObject : MonoBehaviour
    {
        public enum EIndex
        {
            None = -1,
            Hmd = (int)OpenVR.k_unTrackedDeviceIndex_Hmd,
            Device1,
            Device2,
            Device3,
            Device4,
            Device5,
            Device6,
            Device7,
            Device8,
            Device9,
            Device10,
            Device11,
            Device12,
            Device13,
            Device14,
            Device15,
        }

        public EIndex index;

        /// <summary>Whether the device had a pose (was connected) at the last update.</summary>
        public bool isValid { get; private set; }

        public void SetDeviceIndex(int index)
        {
            if (Enum.IsDefined(typeof(EIndex), index))
            {
                this.index = (EIndex)index;
            }
        }

        private void OnEnable()
        {
            isValid = false;
        }

        private void Update()
        {
            DevicesFile.Device device = index == EIndex.None ? null : DevicesFile.Get((uint)index);
            isValid = device != null && device.Connected;
            if (isValid)
            {
                transform.localPosition = device.Position;
                transform.localRotation = device.Rotation;
            }
        }
    }

    /// <summary>
    /// A transform that follows the pose of an input source (the device whose role it is in the
    /// devices file). The real component reads a pose action; the stand-in's action is the
    /// source's own pose.
    /// </summary>
    public class SteamVR_Behaviour_Pose : MonoBehaviour
    {
        public SteamVR_Input_Sources inputSource = SteamVR_Input_Sources.Any;

        /// <summary>Whether the source had a valid pose at the last update.</summary>
        public bool isValid { get; private set; }

        /// <summary>Whether a device was giving the source's pose at the last update.</summary>
        public bool isActive { get; private set; }

        /// <summary>The slot of the device giving the source's pose, or -1 when there is none.</summary>
        public int GetDeviceIndex()
        {
            DevicesFile.Device device = DevicesFile.FindByRole(inputSource);
            return device == null ? -1 : device.Slot;
        }

        private void OnEnable()
        {
            isValid = false;
            isActive = false;
        }

        private void Update()
        {
            DevicesFile.Device device = DevicesFile.FindByRole(inputSource);
            isActive = device != null;
            isValid = device != null;
            if (device != null)
            {
                transform.localPosition = device.Position;
                transform.localRotation = device.Rotation;
            }
        }
    }
}
