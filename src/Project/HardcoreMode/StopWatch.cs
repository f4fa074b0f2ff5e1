/*
 * Counts a time limit down by the frame's delta time on each Tick and publishes the remaining
 * time. Setting initialTime before Begin also resets time, and Begin restarts from initialTime.
 * Stop and Continue pause and resume the count. Reaching zero clamps time and stops it until Begin
 * is called again.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

namespace Project.HardcoreMode
{
    /// <summary>
    /// Counts down from initialTime, each frame while running, and stops at zero.
    /// </summary>
    public class StopWatch : ITickable, IDisposable
    {
        readonly Subject<TimeSpan> tick = new Subject<TimeSpan>();
        TimeSpan m_initialTime;
        bool begun;
        bool running;

        public TimeSpan initialTime
        {
            get => m_initialTime;
            set
            {
                m_initialTime = value;
                // Once begun, a new initialTime only takes effect at the next Begin.
                if (!begun)
                    time = value;
            }
        }

        public TimeSpan time { get; private set; }

        public IObservable<TimeSpan> OnTickAsObservable => tick;

        public void Begin()
        {
            time = initialTime;
            begun = running = true;
        }

        public void Stop()
        {
            running = false;
        }

        /// <summary>
        /// Runs again after Stop; does nothing before Begin.
        /// </summary>
        public void Continue()
        {
            running = begun && time > TimeSpan.Zero;
        }

        public void Tick()
        {
            if (!running)
                return;

            time -= TimeSpan.FromSeconds(Time.deltaTime);
            if (time <= TimeSpan.Zero)
            {
                // Clamping keeps time from going negative, and the zero value is still published
                // once.
                time = TimeSpan.Zero;
                running = false;
            }

            tick.OnNext(time);
        }

        public void Dispose()
        {
            tick.Dispose();
        }
    }
}
