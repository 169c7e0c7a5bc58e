/*
 * Drives a serial-connected platform: a background thread sends setup commands, reads the port
 * byte by byte, cuts the stream into frames at the FF FF FE marker and publishes the newest parsed
 * TickInformation. The caller sets the port, starts reading, then calls CalculateSmoothData
 * periodically, which appends the latest tick to a history, drops entries older than the manager's
 * smoothing time and stores a recency-weighted average for GetSmoothedData. currentTickInformation
 * is written by the reading thread and read from the caller's thread. The reading loop runs only
 * while the port is non-null and open, so CloseAndClearPort also ends it.
 */
using System;
using System.IO.Ports; //required to use SerialPort class
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace LorreNix.PlatformPackage.StaticVR
{
    [System.Serializable]
    public class KPlatePlatform
    {
        private TickInformation currentTickInformation = new TickInformation();
        /// <summary>
        /// Smoothing history, newest at the end; the same tick object can appear several times when
        /// no new frame arrived between calls.
        /// </summary>
        private List<TickInformation> _informationsReceived = new List<TickInformation>();

        private SerialPort _platformPort;
        private Thread _readingThread;
        
        private TickInformation _smoothedTickInformation;
        
        /// <summary>
        /// Records whether START_DATAFLOW went out, so StopDataFlow sends STOP_DATAFLOW only after
        /// a start; the flag is cleared even if that send fails.
        /// </summary>
        private bool _isSendingData;

        public void SetPlatformPort(SerialPort serialPort)
        {
            _platformPort = serialPort;
        }

        public bool IsPortReady()
        {
            return _platformPort != null && _platformPort.IsOpen;
        }

        public string GetPortName()
        {
            // Returns an empty string rather than null when no port is set.
            return _platformPort != null ? _platformPort.PortName : "";
        }

        public void CloseAndClearPort()
        {
            if (_platformPort == null) 
                return;
            
            if (_platformPort.IsOpen)
            {
                // The flow is stopped and unread input discarded before closing; the field is
                // nulled even when the port was already closed.
                StopDataFlow();
                ClearPortBuffer();
                _platformPort.Close();
                Debug.Log(">>> Closed port " + _platformPort.PortName);
                if (StaticVR_Manager.instance.Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Close port!");
            }
            _platformPort = null;
        }

        public void StartReading()
        {
            if (StaticVR_Manager.instance.Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Start reading thread");
            _readingThread = new Thread(Thread_ReadDataFromPlatform);
            _readingThread.Start();
        }

        public bool IsReading()
        {
            return _readingThread != null && _readingThread.IsAlive;
        }

        public void StopReadingThread()
        {
            if (_readingThread != null && _readingThread.IsAlive)
            {
                // Abort raises ThreadAbortException inside the reader, whose handler closes the
                // port, and Join waits for that before the field is cleared.
                _readingThread.Abort();
                _readingThread.Join();
            }

            _readingThread = null;
        }

        public void RemoveOldestData(float olderThan = 1f)
        {
            if (_informationsReceived == null || _informationsReceived.Count == 0)
                return;

            // Finds the first non-null entry no older than olderThan seconds; every entry before
            // it is removed.
            int index = _informationsReceived.FindIndex(x => x != null && x.GetInformationAge() <= olderThan);
            // When only the last entry is fresh, the index steps back one so two entries survive:
            // with 5 entries and only index 4 fresh, RemoveRange(0, 3) leaves 2.
            if (index >= _informationsReceived.Count-1 && index > 0)
                index--;
            
            // An index of -1 (nothing fresh) or 0 removes nothing, so this never empties the
            // history.
            if (index >= 0 && index < _informationsReceived.Count)
                _informationsReceived.RemoveRange(0, index);
        }
        
        public TickInformation GetSmoothedData()
        {
            // Before the first CalculateSmoothData call an empty TickInformation is returned
            // instead of null.
            return _smoothedTickInformation ?? new TickInformation();
        }

        public TickInformation GetRawData()
        {
            // ExtractContent can set the raw tick to null, and this fallback keeps callers from
            // receiving it.
            return currentTickInformation ?? new TickInformation();
        }

        private void Thread_ReadDataFromPlatform()
        {
            if (StaticVR_Manager.instance.Verbose)  Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Thread started!");
            List<string> infos = new List<string>();
            try
            {
                // Setup commands go out before START_DATAFLOW, and the stopwatch starts only after
                // both.
                PlatformInitialization();
                StartDataFlow();
                System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
                watch.Start();

                if (StaticVR_Manager.instance.Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Start reading loop!");
                while (_platformPort != null && _platformPort.IsOpen)
                {
                    // ReadByte blocks until a byte arrives; a read timeout lands in the general
                    // catch and closes the port. Each byte is stored as two upper-case hex digits,
                    // e.g. 254 becomes "FE", which is the form ListContentMatch compares.
                    infos.Add(_platformPort.ReadByte().ToString("X2"));
                    if (ListContentMatch(infos))
                        currentTickInformation = ExtractContent(infos);

                    // START_DATAFLOW is resent every 30 seconds while the loop runs.
                    if (watch.Elapsed.TotalSeconds > 30)
                    {
                        watch.Restart();
                        StartDataFlow();
                    }
                }
                if (StaticVR_Manager.instance.Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> End of reading loop! (Is port null : " + (_platformPort == null) + "; Is port opened : " + (_platformPort != null && _platformPort.IsOpen) + ")");
            }
            // Need to get a thread exception for closing port
            catch (ThreadAbortException)
            {
                Debug.LogWarning("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Abort exception catched");
                // Whether aborted or failed, the reader closes and clears the port, so IsPortReady
                // returns false afterwards.
                CloseAndClearPort();
            }
            catch (Exception e)
            {
                Debug.LogWarning("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Unknown exception catched : " + e.Message);
                CloseAndClearPort();
            }
            // Cleared on every exit path so IsReading reports false once the loop ends.
            _readingThread = null;
            if (StaticVR_Manager.instance.Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Thread end!");
        }

        public void CalculateSmoothData()
        {
            // A tick added on several calls counts several times in the weighted average.
            _informationsReceived.Add(currentTickInformation);
            
            RemoveOldestData(StaticVR_Manager.instance.smoothingTime);

            _smoothedTickInformation = GetAverage(_informationsReceived);
        }
        
        private TickInformation GetAverage(List<TickInformation> informationsReceived)
        {
            TickInformation avgInformation = new TickInformation();
            float div = 0;
            for (int i = informationsReceived.Count-1; i >= 0; i--)
            {
                // Entry i gets weight i+1, so newer entries count more: for three ticks the
                // weights are 1, 2 and 3 and div is 6. This relies on TickInformation's +, * and /
                // operators.
                avgInformation += (i+1F)*informationsReceived[i];
                div += i+1;
            }
            
            return avgInformation / div;
        }

        



        private void PlatformInitialization()
        {
            // The frequency command precedes the protocol start, and both precede the data flow.
            StaticVR_Manager.SendMessageToPort(_platformPort, StaticVRByteCode.SET_FREQUENCY_75HZ);
            StaticVR_Manager.SendMessageToPort(_platformPort, StaticVRByteCode.START_SOLVIRA_PROTOCOL);
        }

        // This method checks whether the list ends with the 3 marker bytes (FF FF FE) in order to extract targets informations
        private bool ListContentMatch(List<string> list)
        {
            // The size check keeps the three marker entries left behind by ExtractContent from
            // matching again on their own.
            return (list.Count > 4 && list[list.Count - 3] == "FF" && list[list.Count - 2] == "FF" && list[list.Count - 1] == "FE");
        }

        private TickInformation ExtractContent(List<string> list)
        {
            if (list == null)
                return null;
            // Everything before the trailing marker is one frame; the marker stays in the list as
            // the start of the next frame.
            List<string> extractedList = list.GetRange(0, list.Count - 3);
            list.RemoveRange(0, list.Count - 3);
            // A frame must itself begin with FF FF FE, so bytes read before the first marker
            // produce null rather than a tick.
            if (extractedList == null || extractedList.Count < 3 || extractedList[0] != "FF" || extractedList[1] != "FF" || extractedList[2] != "FE")
                return null;
            return new TickInformation(extractedList);
        }
        
        internal SerialPort GetSerialPort()
        {
            return _platformPort;
        }

        private void StartDataFlow()
        {
            StaticVR_Manager.SendMessageToPort(_platformPort, StaticVRByteCode.START_DATAFLOW);
            _isSendingData = true;
        }

        private void StopDataFlow()
        {
            try
            {
                if(_isSendingData)
                    StaticVR_Manager.SendMessageToPort(_platformPort, StaticVRByteCode.STOP_DATAFLOW);
            }
            catch (Exception e)
            {
                Debug.LogError("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Can't send stop data flow on port : " + e.Message);
            }
            _isSendingData = false;
        }

        private void ClearPortBuffer()
        {
            try
            {
                // Used only to drop whatever input is buffered; the returned text is ignored.
                _platformPort.ReadExisting();
            }
            catch (Exception e)
            {
                Debug.LogError("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Can't send stop data flow on port : " + e.Message);
            }
        }
    }
}
