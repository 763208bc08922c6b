using System;
using ZalmeMex.TimeLib;

namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// Output voltage regulation and load sharing of a group of Cordex modules (the converters of a
    /// DC system converter), run once per slow refresh by its proxy. It sends nothing itself: every
    /// CAN broadcast and every captured current goes through the four callbacks of the proxy. The
    /// steps are those ProxyDcSystemCordex.RegulateVoltageAndTryLoadShare runs for the rectifiers.
    /// </summary>
    public class LoadshareAndVoltageregulate
    {
        public delegate void SendVoltageAdjustDelegate(float step);
        public delegate void SendCaptureCurrentDelegate();
        public delegate void GetMinMaxAverageDelegate(out float average, out float min, out float max, out bool isValidData);
        public delegate void SendLoadShareDelegate(float newCurrent);

        private enum LoadShareState
        {
            Done,
            RequestingCurrentUpdate
        }

        private readonly SendVoltageAdjustDelegate _sendVoltageAdjust;
        private readonly SendCaptureCurrentDelegate _sendCaptureCurrent;
        private readonly GetMinMaxAverageDelegate _getMinMaxAverage;
        private readonly SendLoadShareDelegate _sendLoadShare;

        private LoadShareState _loadShareState = LoadShareState.Done;
        /// <summary>
        /// A load share round starts at most every 20 seconds and waits at most 20 seconds for the
        /// captured currents.
        /// </summary>
        private WaitForTicks _waitTickLoadShare = new WaitForTicks(TimeSpan.FromSeconds(20));
        private int _counterRegulVbus;

        public LoadshareAndVoltageregulate(SendVoltageAdjustDelegate sendVoltageAdjust, SendCaptureCurrentDelegate sendCaptureCurrent,
            GetMinMaxAverageDelegate getMinMaxAverage, SendLoadShareDelegate sendLoadShare)
        {
            _sendVoltageAdjust = sendVoltageAdjust;
            _sendCaptureCurrent = sendCaptureCurrent;
            _getMinMaxAverage = getMinMaxAverage;
            _sendLoadShare = sendLoadShare;
        }

        /// <summary>
        /// One regulation pass. An error above 0.12 V is corrected by a step in hundredths of a volt
        /// (at most 100 either way), sent every second pass, unless 90 % or more of the modules are
        /// in current limit (a NaN share, with no active module, sends nothing). While a voltage
        /// correction runs no new load share ratio is sent. A load share round asks the modules to
        /// capture their current, then, once every reachable module answered, sends the average
        /// when the spread is 5 points or more.
        /// </summary>
        public void Run(float setPoint, float measuredVoltage, float shareInCurrentLimit)
        {
            float diff = setPoint - measuredVoltage;
            bool loadShareAllowed = true;

            if (Math.Abs(diff) > 0.12 && shareInCurrentLimit < 0.9)
            {
                _counterRegulVbus++;
                float step = Math.Abs(diff) >= 1 ? Math.Sign(diff) * 100 : (float)Math.Round(diff * 100, 0);
                if (_counterRegulVbus % 2 == 0)
                {
                    _sendVoltageAdjust(step);
                }
                loadShareAllowed = false;
            }

            if (_loadShareState == LoadShareState.Done)
            {
                if (_waitTickLoadShare.TimeIsUp)
                {
                    _sendCaptureCurrent();
                    _waitTickLoadShare = new WaitForTicks(TimeSpan.FromSeconds(20));
                    _loadShareState = LoadShareState.RequestingCurrentUpdate;
                }
            }
            else if (_waitTickLoadShare.TimeIsUp)
            {
                _loadShareState = LoadShareState.Done;
                _waitTickLoadShare = new WaitForTicks(TimeSpan.FromSeconds(20));
            }
            else
            {
                float average, min, max;
                bool isValidData;
                _getMinMaxAverage(out average, out min, out max, out isValidData);
                if (isValidData)
                {
                    _loadShareState = LoadShareState.Done;
                    _waitTickLoadShare = new WaitForTicks(TimeSpan.FromSeconds(10));
                    if (loadShareAllowed && Math.Abs(max - min) >= 5f)
                    {
                        _sendLoadShare(average);
                    }
                }
            }
        }
    }
}
