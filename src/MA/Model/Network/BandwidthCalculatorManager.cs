/*
 * Tracks throughput in two separate counters, one for intra transfers and one for everything else,
 * and turns them into a smoothed speed for display. TransferredBytes routes reported bytes by mode
 * and remembers the mode of the last report. Reading KbPerSecString samples the counter for that
 * mode and folds the sample into an exponential moving average. Each counter measures bytes over a
 * window that restarts whenever it actually computes a rate.
 */
using System;
using MA.Utility;

namespace MA.Model.Network
{
    internal class BandwidthCalculatorManager
    {


        /// <summary>
        /// Accumulates bytes since its last reset; reading BytesPerSecond can compute a rate and
        /// start a new window.
        /// </summary>
        class BandwidthCalculator
        {
            DateTime resetTime = DateTime.Now;
            long totNumBytes = 0;

            /// <summary>
            /// Report having transferred numBytes
            /// </summary>
            /// <param name="numBytes"></param>
            /// <param name="mode">Ignored</param>
            public void TransferredBytes(long numBytes, BandwidthType mode)
            {
                totNumBytes += numBytes;
            }

            public void Reset()
            {
                resetTime = DateTime.Now;
                totNumBytes = 0;
            }

            /// <summary>
            /// Stays -1 until a rate is first computed, which UpdateBytesPerSec treats as no
            /// measurement.
            /// </summary>
            int lastValue = -1;
            public int BytesPerSecond
            {
                get
                {
                    TimeSpan timeElapsed = new TimeSpan(DateTime.Now.Ticks - resetTime.Ticks);
                    // A window under two seconds is not sampled; the previous value is returned
                    // and the window keeps running.
                    if (timeElapsed.TotalSeconds < 2)
                    {
                        return lastValue;
                    }

                    // An idle window may grow to ten seconds before a zero rate is reported, e.g.
                    // no bytes after 5 s still returns the last value.
                    if (totNumBytes == 0 && timeElapsed.TotalSeconds < 10)
                    {
                        return lastValue;
                    }

                    // Example: 500000 bytes over 2500 ms gives 200000 bytes per second.
                    double bytesPerSecond = (totNumBytes / timeElapsed.TotalMilliseconds) * 1000;
                    //out of range fixing
                    bytesPerSecond = Math.Max(0, bytesPerSecond);

                    lastValue = (int)bytesPerSecond;
                    Reset();

                    return (int)bytesPerSecond;
                }
            }
        }

        public enum BandwidthType { IntraTransfer, InterTransfer };

        /// <summary>
        /// Each update keeps 99% of the old average and adds 1% of the new sample.
        /// </summary>
        const double Alpha = 0.99;
        /// <summary>
        /// Moving average of bytesPerSec
        /// </summary>
        public double BytesPerSec = 1;

        BandwidthCalculator bandwidthCalculator = new BandwidthCalculator();
        BandwidthCalculator bandwidthCalculatorIntraTransfer = new BandwidthCalculator();

        BandwidthType lastMeasurementType;

        public void TransferredBytes(BandwidthType mode, long bytesTransferred)
        {
            // A count of -1 is treated as no data and not recorded.
            if (bytesTransferred == -1)
            {
                return;
            }

            if (mode == BandwidthType.IntraTransfer)
            {
                bandwidthCalculatorIntraTransfer.TransferredBytes(bytesTransferred, mode);
            }
            else
            {
                bandwidthCalculator.TransferredBytes(bytesTransferred, mode);
            }
            lastMeasurementType = mode;
        }

        /// <summary>
        /// Reading this consumes the intra-transfer window, so it competes with KbPerSecString for
        /// the same samples.
        /// </summary>
        public double BytesPerSecIntraTransfer
        {
            get
            {
                return bandwidthCalculatorIntraTransfer.BytesPerSecond;
            }
        }

        private void UpdateBytesPerSec()
        {
            int currentMeasurement;

            if (lastMeasurementType == BandwidthType.IntraTransfer)
            {
                currentMeasurement = bandwidthCalculatorIntraTransfer.BytesPerSecond;
            }
            else
            {
                currentMeasurement = bandwidthCalculator.BytesPerSecond;
            }

            // Example: average 1000 and sample 2000 give 0.99*1000 + 0.01*2000 = 1010.
            if (currentMeasurement != -1)
            {
                BytesPerSec = Alpha * BytesPerSec + (1 - Alpha) * currentMeasurement;
            }
        }

        /// <summary>
        /// Current upload speed.
        /// </summary>
        public string KbPerSecString
        {
            get
            {
                UpdateBytesPerSec();
                return UnitsFormatting.GetTransferSpeedFormatted((long)BytesPerSec);
            }
        }

        /// <summary>
        /// Used to reset measurements for example after an unpause
        /// </summary>
        public void Reset()
        {
            bandwidthCalculator.Reset();
            bandwidthCalculatorIntraTransfer.Reset();
        }
    }
}
