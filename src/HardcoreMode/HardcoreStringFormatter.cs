/*
 * Formats hardcore timers and turn counts for display. TimeToString writes a minus sign for
 * negative spans, then absolute minutes, seconds and hundredths as mm:ss:hh, e.g. minus 1 min
 * 5.345 s gives "-01:05:34". Hours are dropped, so 61 minutes shows as "01".
 */
using System;
using System.Text;
using UnityEngine;

namespace HardcoreMode
{
    public static class HardcoreStringFormatter
    {
        public static string TimeToString(TimeSpan time)
        {
            StringBuilder stringBuilder = new StringBuilder();

            if (time.TotalSeconds < 0)
            {
                stringBuilder.Append('-');
            }

            // The milliseconds are shown as hundredths, e.g. 345 ms becomes "34" and 50 ms
            // becomes "05".
            var hundredths = (Mathf.Abs(time.Milliseconds) / 10).ToString("00");

            stringBuilder.AppendFormat("{0:00}:{1:00}:{2}", 
                Mathf.Abs(time.Minutes), 
                Mathf.Abs(time.Seconds), 
                hundredths);

            return stringBuilder.ToString();
        }

        public static string TurnCounterToString(int turns, int maxTurns) 
            => $"{turns}/{maxTurns} Turns";
    
    }
}
