using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Xna.Framework;

namespace Shared.Utils
{
    /// <summary>
    /// Times named spans of code. The spans finished since the last tick make up
    /// the current measure; TickFinished closes it and LogProfilerToTTY writes it.
    /// </summary>
    public class Profiler
    {
        private static Profiler instance = new Profiler();

        private Dictionary<string, Stopwatch> runningSpans = new Dictionary<string, Stopwatch>();
        private List<string> currentMeasure = new List<string>();
        private List<string> lastMeasure = new List<string>();

        public static Profiler Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Starts timing a span; the colour is the one it is shown with
        /// </summary>
        public void StartProfiling(string name, Color color)
        {
            lock (this)
            {
                runningSpans[name] = Stopwatch.StartNew();
            }
        }

        public void EndProfiling(string name)
        {
            lock (this)
            {
                Stopwatch stopwatch;
                if (runningSpans.TryGetValue(name, out stopwatch))
                {
                    runningSpans.Remove(name);
                    currentMeasure.Add(name + ": " + stopwatch.Elapsed.TotalMilliseconds.ToString("0.00") + " ms");
                }
            }
        }

        /// <summary>
        /// Closes the current measure
        /// </summary>
        public void TickFinished()
        {
            lock (this)
            {
                lastMeasure = currentMeasure;
                currentMeasure = new List<string>();
            }
        }

        /// <summary>
        /// Writes the timings of the last closed measure to the log
        /// </summary>
        public void LogProfilerToTTY()
        {
            lock (this)
            {
                foreach (string timing in lastMeasure)
                    Log.WriteLine("Profiler: " + timing);
            }
        }
    }
}
