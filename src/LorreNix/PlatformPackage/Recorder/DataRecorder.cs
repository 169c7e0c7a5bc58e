/*
 * Records StaticVR axis values and MotionVR modifiers to a semicolon-separated text file while the
 * scene runs. StartRecording opens the file and writes a header block and the column line. From
 * then on, while the writer is non-null, each Update writes one timestamped row and folds that
 * sample into running average, min, max and path-length totals, and each FixedUpdate appends a
 * sample to allData. StopRecording writes summary rows from those totals, a frequency row computed
 * with Fourier over allData, and a footer, then closes and clears the writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorreNix.MathFunctions;
using LorreNix.PlatformPackage.MotionVR;
using LorreNix.PlatformPackage.StaticVR;
using UnityEngine;

namespace LorreNix.PlatformPackage.Recorder
{
    /// <summary>
    /// Please use DataRecorder.GetSingleton() to call this class.
    /// </summary>
    public class DataRecorder : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake or by GetSingleton; because Awake assigns unconditionally, the last
        /// instance to run Awake wins.
        /// </summary>
        private static DataRecorder _instance;

        private string _filePath = "";
        /// <summary>
        /// Non-null while a recording is open; Update, FixedUpdate, StopRecording and IsRecording
        /// all test this field.
        /// </summary>
        private StreamWriter _streamWriter;
        private DateTime _startRecordingTime;

        private bool _recordStaticVRRawData;
        private bool _recordStaticVRSmoothData;
        private bool _recordMotionVRData;

        /// <summary>
        /// Counts rows written by Update since StartRecording; StopRecording passes one less than
        /// this to GetFormulasLines.
        /// </summary>
        private int _dataCount;

        /// <summary>
        /// The flags are stored before the path check, so an empty path returns early with the
        /// flags changed, no file opened and any earlier writer left as it was.
        /// </summary>
        public void StartRecording(string path, bool StaticVRRawData, bool StaticVRSmoothData, bool MotionVRData)
        {
            try
            {
                dataUsedToAverage = 0;
                _recordStaticVRRawData = StaticVRRawData;
                _recordStaticVRSmoothData = StaticVRSmoothData;
                _recordMotionVRData = MotionVRData;
                if (path == "")
                {
                    return;
                }
                _filePath = path;
                // A missing file is created and its handle closed before the writer opens it; the
                // StreamWriter(string) constructor then overwrites any existing content rather
                // than appending.
                if (!File.Exists(_filePath))
                {
                    File.Create(_filePath).Close();
                }
                if (File.Exists(_filePath))
                {
                    _streamWriter = new StreamWriter(_filePath);
                }
                // Origin for the elapsed-time column produced by GetLine.
                _startRecordingTime = DateTime.Now;
                _streamWriter.WriteLine("======================================================================================");
                _streamWriter.WriteLine("Recording started at " + _startRecordingTime.ToString("yyyy.MM.dd - hh:mm:ss tt"));
                _streamWriter.WriteLine("Extract from Solvira software : " + Application.productName);
                _streamWriter.WriteLine("On the computer : " + SystemInfo.deviceName + "(" + SystemInfo.deviceUniqueIdentifier + ")");
                _streamWriter.WriteLine("======================================================================================");
                _streamWriter.WriteLine("Recording options :");
                _streamWriter.WriteLine("Record StaticVR raw data = " + (StaticVRRawData ? "Enabled" : "Disabled"));
                _streamWriter.WriteLine("Record StaticVR smoothed data = " + (StaticVRSmoothData ? "Enabled" : "Disabled"));
                _streamWriter.WriteLine("Record MotionVR data = " + (MotionVRData ? "Enabled" : "Disabled"));
                _streamWriter.WriteLine("======================================================================================");
                // GetHeaderLine also clears allData and every running statistic, so this call is
                // what makes each recording's summaries start fresh.
                _streamWriter.WriteLine(GetHeaderLine());

                Debug.Log("<color=#cc0000><b>[DataRecorder]</b></color> Start recording data on file " + _filePath);
                _dataCount = 0;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // A failure anywhere in setup leaves the recorder in the not-recording state.
                _streamWriter = null;
            }
        }

        private void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// Does nothing when no recording is open, so a second call, such as the one from
        /// OnApplicationQuit after an explicit stop, writes nothing.
        /// </summary>
        public void StopRecording()
        {
            if (_streamWriter != null)
            {
                _streamWriter.WriteLine("======================================================================================");
                // Writes the Average, Amplitude and Length rows built from the statistics that
                // GetLine accumulated.
                foreach (string line in GetFormulasLines(_dataCount - 1))
                {
                    _streamWriter.WriteLine(line);
                }
                // Collects the dominant frequency per channel; each Fourier callback below fills
                // one field of this object.
                StoredData frequencyData = new StoredData(Vector2.zero, Vector2.zero, new LogicalModifiers(0f, 0f, 0f));
                // Each channel's FixedUpdate samples are extracted as a float list and passed to
                // Fourier.StartCalculation, whose callback takes Fourier.MaximalFrequency of the
                // returned spectrum. All seven channels are submitted whatever the flags are; only
                // enabled ones are printed below.
                Fourier.StartCalculation(allData.Select(x => x.StaticVRRawX).ToList(), delegate (System.Numerics.Complex[] spectrum)
                {
                    frequencyData.StaticVRRawX = Fourier.MaximalFrequency(spectrum);
                });
                Fourier.StartCalculation(allData.Select(x => x.StaticVRRawY).ToList(), delegate (System.Numerics.Complex[] spectrum)
                {
                    frequencyData.StaticVRRawY = Fourier.MaximalFrequency(spectrum);
                });
                Fourier.StartCalculation(allData.Select(x => x.StaticVRSmoothedX).ToList(), delegate (System.Numerics.Complex[] spectrum)
                {
                    frequencyData.StaticVRSmoothedX = Fourier.MaximalFrequency(spectrum);
                });
                Fourier.StartCalculation(allData.Select(x => x.StaticVRSmoothedY).ToList(), delegate (System.Numerics.Complex[] spectrum)
                {
                    frequencyData.StaticVRSmoothedY = Fourier.MaximalFrequency(spectrum);
                });
                Fourier.StartCalculation(allData.Select(x => x.MotionVRPitch).ToList(), delegate (System.Numerics.Complex[] spectrum)
                {
                    frequencyData.MotionVRPitch = Fourier.MaximalFrequency(spectrum);
                });
                Fourier.StartCalculation(allData.Select(x => x.MotionVRRoll).ToList(), delegate (System.Numerics.Complex[] spectrum)
                {
                    frequencyData.MotionVRRoll = Fourier.MaximalFrequency(spectrum);
                });
                Fourier.StartCalculation(allData.Select(x => x.MotionVRHeave).ToList(), delegate (System.Numerics.Complex[] spectrum)
                {
                    frequencyData.MotionVRHeave = Fourier.MaximalFrequency(spectrum);
                });
                // Columns are appended in header order: raw X and Y, smoothed X and Y, then pitch,
                // roll and heave.
                string frequencyLine = "Frequency;";
                if (_recordStaticVRRawData)
                {
                    frequencyLine += $"{frequencyData.StaticVRRawX};{frequencyData.StaticVRRawY};";
                }
                if (_recordStaticVRSmoothData)
                {
                    frequencyLine += $"{frequencyData.StaticVRSmoothedX};{frequencyData.StaticVRSmoothedY};";
                }
                if (_recordMotionVRData)
                {
                    frequencyLine += $"{frequencyData.MotionVRPitch};{frequencyData.MotionVRRoll};{frequencyData.MotionVRHeave};";
                }
                _streamWriter.WriteLine(frequencyLine);

                _streamWriter.WriteLine("======================================================================================");
                _streamWriter.WriteLine("End of recording.");
                _streamWriter.WriteLine("Copyright Solvira | All rights reserved | https://vendor.example/en/legal-mentions/");
                _streamWriter.WriteLine("======================================================================================");
                // Closing flushes the file; nulling the writer stops Update and FixedUpdate from
                // recording further.
                _streamWriter.Close();
                _streamWriter = null;
                Debug.Log("<color=#cc0000><b>[DataRecorder]</b></color> Stop recording");
            }
        }

        /// <summary>
        /// One row per rendered frame, so the row rate follows the frame rate.
        /// </summary>
        private void Update()
        {
            if (_streamWriter != null)
            {
                _streamWriter.WriteLine(GetLine());
                _dataCount++;
            }
        }

        /// <summary>
        /// Samples taken at the fixed timestep feed allData, the series used for frequency analysis
        /// in StopRecording; they hold the raw modifier values, not the amplitude-scaled ones
        /// GetLine prints.
        /// </summary>
        private void FixedUpdate()
        {
            if (_streamWriter != null)
            {
                // Channels whose flag is off keep their zero values.
                StoredData storedData = new StoredData(Vector2.zero, Vector2.zero, new LogicalModifiers(0f, 0f, 0f));
                if (_recordStaticVRRawData)
                {
                    storedData.StaticVRRawX = StaticVR_Manager.Input.GetAxis(false).x;
                    storedData.StaticVRRawY = StaticVR_Manager.Input.GetAxis(false).y;
                }
                if (_recordStaticVRSmoothData)
                {
                    storedData.StaticVRSmoothedX = StaticVR_Manager.Input.GetAxis(true).x;
                    storedData.StaticVRSmoothedY = StaticVR_Manager.Input.GetAxis(true).y;
                }
                if (_recordMotionVRData)
                {
                    storedData.MotionVRRoll = MotionVR_Manager.GetModifiers().Roll;
                    storedData.MotionVRPitch = MotionVR_Manager.GetModifiers().Pitch;
                    storedData.MotionVRHeave = MotionVR_Manager.GetModifiers().Heave;
                }
                // A copy is stored so later changes to storedData cannot alter the list entry.
                allData.Add(new StoredData(storedData));
            }
        }

        /// <summary>
        /// Appended in FixedUpdate, replaced with an empty list by GetHeaderLine, read in
        /// StopRecording.
        /// </summary>
        private List<StoredData> allData = new List<StoredData>();

        /// <summary>
        /// Builds the column header from the flags and, as a side effect, resets allData and the
        /// running statistics; its column order must match GetLine, GetFormulasLines and the
        /// frequency row.
        /// </summary>
        private string GetHeaderLine()
        {
            string header = "Time elapsed;";
            if (_recordStaticVRRawData)
            {
                header += "[StaticVR] Raw mediolateral axis;[StaticVR] Raw anterioposterior axis;";
            }

            if (_recordStaticVRSmoothData)
            {
                header += "[StaticVR] Smoothed mediolateral axis;[StaticVR] Smoothed anterioposterior axis;";
            }

            if (_recordMotionVRData)
            {
                header += "[MotionVR] Pitch;[MotionVR] Roll;[MotionVR] Heave;";
            }
            allData = new List<StoredData>();
            dataUsedToAverage = 0;
            average = null;
            min = null;
            max = null;
            length = null;
            last = null;
            return header;
        }

        /// <summary>
        /// Running mean of every sample taken by GetLine; dataUsedToAverage holds its sample count.
        /// </summary>
        private StoredData average;
        private int dataUsedToAverage;
        private StoredData min;
        private StoredData max;
        /// <summary>
        /// Per-channel path length: the sum of absolute differences between consecutive GetLine
        /// samples, with last holding the previous sample.
        /// </summary>
        private StoredData length;
        private StoredData last;

        /// <summary>
        /// Seven-channel sample with element-wise arithmetic used for the summary statistics;
        /// channels that are not recorded stay zero.
        /// </summary>
        private class StoredData
        {
            public float StaticVRRawX;
            public float StaticVRRawY;
            public float StaticVRSmoothedX;
            public float StaticVRSmoothedY;
            public float MotionVRRoll;
            public float MotionVRPitch;
            public float MotionVRHeave;

            public StoredData(Vector2 StaticVRRaw, Vector2 StaticVRSmoothed, LogicalModifiers MotionVRModifiers)
            {
                this.StaticVRRawX = StaticVRRaw.x;
                this.StaticVRRawY = StaticVRRaw.y;
                this.StaticVRSmoothedX = StaticVRSmoothed.x;
                this.StaticVRSmoothedY = StaticVRSmoothed.y;
                this.MotionVRRoll = MotionVRModifiers.Roll;
                this.MotionVRPitch = MotionVRModifiers.Pitch;
                this.MotionVRHeave = MotionVRModifiers.Heave;
            }

            public StoredData(float staticVRRawX, float staticVRRawY, float staticVRSmoothedX, float staticVRSmoothedY, float motionVRRoll, float motionVRPitch, float motionVRHeave)
            {
                StaticVRRawX = staticVRRawX;
                StaticVRRawY = staticVRRawY;
                StaticVRSmoothedX = staticVRSmoothedX;
                StaticVRSmoothedY = staticVRSmoothedY;
                MotionVRRoll = motionVRRoll;
                MotionVRPitch = motionVRPitch;
                MotionVRHeave = motionVRHeave;
            }

            public StoredData(StoredData newData)
            {
                this.StaticVRRawX = newData.StaticVRRawX;
                this.StaticVRRawY = newData.StaticVRRawY;
                this.StaticVRSmoothedX = newData.StaticVRSmoothedX;
                this.StaticVRSmoothedY = newData.StaticVRSmoothedY;
                this.MotionVRRoll = newData.MotionVRRoll;
                this.MotionVRPitch = newData.MotionVRPitch;
                this.MotionVRHeave = newData.MotionVRHeave;
            }

            /// <summary>
            /// Element-wise minimum, maximum and absolute value, each returning a new instance
            /// rather than changing an argument.
            /// </summary>
            public static StoredData Min(StoredData a, StoredData b) => new StoredData(Mathf.Min(a.StaticVRRawX, b.StaticVRRawX), Mathf.Min(a.StaticVRRawY, b.StaticVRRawY),
                Mathf.Min(a.StaticVRSmoothedX, b.StaticVRSmoothedX), Mathf.Min(a.StaticVRSmoothedY, b.StaticVRSmoothedY),
                Mathf.Min(a.MotionVRRoll, b.MotionVRRoll), Mathf.Min(a.MotionVRPitch, b.MotionVRPitch), Mathf.Min(a.MotionVRHeave, b.MotionVRHeave));
            public static StoredData Max(StoredData a, StoredData b) => new StoredData(Mathf.Max(a.StaticVRRawX, b.StaticVRRawX), Mathf.Max(a.StaticVRRawY, b.StaticVRRawY),
                Mathf.Max(a.StaticVRSmoothedX, b.StaticVRSmoothedX), Mathf.Max(a.StaticVRSmoothedY, b.StaticVRSmoothedY),
                Mathf.Max(a.MotionVRRoll, b.MotionVRRoll), Mathf.Max(a.MotionVRPitch, b.MotionVRPitch), Mathf.Max(a.MotionVRHeave, b.MotionVRHeave));
            public static StoredData Abs(StoredData a) => new StoredData(Mathf.Abs(a.StaticVRRawX), Mathf.Abs(a.StaticVRRawY),
                Mathf.Abs(a.StaticVRSmoothedX), Mathf.Abs(a.StaticVRSmoothedY),
                Mathf.Abs(a.MotionVRRoll), Mathf.Abs(a.MotionVRPitch), Mathf.Abs(a.MotionVRHeave));

            public static StoredData operator +(StoredData a, StoredData b) => new StoredData(a.StaticVRRawX + b.StaticVRRawX, a.StaticVRRawY + b.StaticVRRawY,
                    a.StaticVRSmoothedX + b.StaticVRSmoothedX, a.StaticVRSmoothedY + b.StaticVRSmoothedY,
                    a.MotionVRRoll + b.MotionVRRoll, a.MotionVRPitch + b.MotionVRPitch, a.MotionVRHeave + b.MotionVRHeave);

            /// <summary>
            /// Subtraction adds the negation and division multiplies by the reciprocal, so each
            /// builds new intermediate instances.
            /// </summary>
            public static StoredData operator -(StoredData a, StoredData b) => a + (b * -1);

            public static StoredData operator *(StoredData a, float b) => new StoredData(a.StaticVRRawX * b, a.StaticVRRawY * b, a.StaticVRSmoothedX * b, a.StaticVRSmoothedY * b,
                    a.MotionVRRoll * b, a.MotionVRPitch * b, a.MotionVRHeave * b);
            public static StoredData operator /(StoredData a, float b) => a * (1 / b);
        }

        /// <summary>
        /// Builds one row and updates the running statistics from the same sample, so the summaries
        /// cover exactly the rows written.
        /// </summary>
        private string GetLine()
        {
            TimeSpan duration = DateTime.Now - _startRecordingTime;
            // Elapsed time as hours:minutes:seconds:milliseconds with milliseconds padded to three
            // digits; for example 1 min 2.045 s gives "0:1:2:045;".
            string line = duration.Hours + ":" + duration.Minutes + ":" + duration.Seconds + ":" + duration.Milliseconds.ToString("000") + ";";
            StoredData storedData = new StoredData(Vector2.zero, Vector2.zero, new LogicalModifiers(0f, 0f, 0f));
            if (_recordStaticVRRawData)
            {
                line += StaticVR_Manager.Input.GetAxis(false).x + ";";
                line += StaticVR_Manager.Input.GetAxis(false).y + ";";
                storedData.StaticVRRawX = StaticVR_Manager.Input.GetAxis(false).x;
                storedData.StaticVRRawY = StaticVR_Manager.Input.GetAxis(false).y;
            }
            if (_recordStaticVRSmoothData)
            {
                line += StaticVR_Manager.Input.GetAxis(true).x + ";";
                line += StaticVR_Manager.Input.GetAxis(true).y + ";";
                storedData.StaticVRSmoothedX = StaticVR_Manager.Input.GetAxis(true).x;
                storedData.StaticVRSmoothedY = StaticVR_Manager.Input.GetAxis(true).y;
            }
            if (_recordMotionVRData)
            {
                // Printed MotionVR values are the modifiers scaled by half the configured maximum
                // amplitude, e.g. pitch 0.5 with a maximum of 20 prints 5, while storedData keeps
                // the unscaled modifier, so the summary rows are in modifier units.
                line += (MotionVR_Manager.GetModifiers().Pitch * MotionVR_Manager.GetCurrentSettings().MAX_PITCH_AMPLITUDE / 2) + ";";
                line += (MotionVR_Manager.GetModifiers().Roll * MotionVR_Manager.GetCurrentSettings().MAX_ROLL_AMPLITUDE / 2) + ";";
                line += (MotionVR_Manager.GetModifiers().heave * MotionVR_Manager.GetCurrentSettings().MAX_HEAVE_AMPLITUDE / 2) + ";";
                storedData.MotionVRRoll = MotionVR_Manager.GetModifiers().Roll;
                storedData.MotionVRPitch = MotionVR_Manager.GetModifiers().Pitch;
                storedData.MotionVRHeave = MotionVR_Manager.GetModifiers().Heave;
            }
            // The first sample seeds the mean; afterwards the old mean is re-weighted by its
            // count, e.g. mean 2 over 2 samples plus a new 5 gives (2*2+5)/3 = 3.
            if (average == null)
            {
                average = new StoredData(storedData);
                dataUsedToAverage = 1;
            }
            else
            {
                average = (average * dataUsedToAverage + new StoredData(storedData)) / (dataUsedToAverage + 1);
                dataUsedToAverage++;
            }
            // The first sample seeds min and max; later samples widen them element-wise, and
            // GetFormulasLines reports max minus min as the amplitude.
            if (min == null)
            {
                min = new StoredData(storedData);
            }
            else
            {
                min = StoredData.Min(min, storedData);
            }
            if (max == null)
            {
                max = new StoredData(storedData);
            }
            else
            {
                max = StoredData.Max(max, storedData);
            }
            // The first sample only seeds length at zero; later ones add the absolute change from
            // last, e.g. pitch 0.2, 0.5, 0.1 gives 0, 0.3, then 0.7.
            if (length == null)
            {
                length = new StoredData(Vector2.zero, Vector2.zero, new LogicalModifiers(0f, 0f, 0f));
            }
            else
            {
                length += StoredData.Abs(storedData - last);
            }
            // Copied so the next difference is taken against this sample.
            last = new StoredData(storedData);
            return line;
        }

        /// <summary>
        /// Turns the accumulated statistics into the Average, Amplitude and Length rows, appending
        /// columns in the same flag order as the header.
        /// </summary>
        private string[] GetFormulasLines(int dataCount)
        {
            string[] lines = new string[] { $"Average;", $"Amplitude;", $"Length;" };

            if (_recordStaticVRRawData)
            {
                lines[0] += $"{average.StaticVRRawX};{average.StaticVRRawY};";
                lines[1] += $"{(max - min).StaticVRRawX};{(max - min).StaticVRRawY};";
                lines[2] += $"{length.StaticVRRawX};{length.StaticVRRawY};";
            }

            if (_recordStaticVRSmoothData)
            {
                lines[0] += $"{average.StaticVRSmoothedX};{average.StaticVRSmoothedY};";
                lines[1] += $"{(max - min).StaticVRSmoothedX};{(max - min).StaticVRSmoothedY};";
                lines[2] += $"{length.StaticVRSmoothedX};{length.StaticVRSmoothedY};";
            }

            if (_recordMotionVRData)
            {
                lines[0] += $"{average.MotionVRPitch};{average.MotionVRRoll};{average.MotionVRHeave};";
                lines[1] += $"{(max - min).MotionVRPitch};{(max - min).MotionVRRoll};{(max - min).MotionVRHeave};";
                lines[2] += $"{length.MotionVRPitch};{length.MotionVRRoll};{length.MotionVRHeave};";
            }

            return lines;
        }

        /// <summary>
        /// Returns the cached instance, else one found in the scene, else a new GameObject carrying
        /// the component; AddComponent runs Awake, which also sets _instance.
        /// </summary>
        public static DataRecorder GetSingleton()
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<DataRecorder>();
                if (_instance == null)
                {
                    _instance = new GameObject
                    {
                        name = "[Generated] DataRecorder"
                    }.AddComponent<DataRecorder>();
                }
            }
            return _instance;
        }

        public bool IsRecording()
        {
            return _streamWriter != null;
        }

        /// <summary>
        /// Closes an open recording with its summary and footer when the application exits.
        /// </summary>
        private void OnApplicationQuit()
        {
            StopRecording();
        }
    }
}
