// Stand-in for the outside library Timers, which no registry serves: a timer that calls its
// action every Interval ms on a worker thread until it is stopped.
using System;
using System.Threading;

namespace Timers
{
    public class Timer
    {
        readonly Action action;
        // An active System.Threading.Timer is held by the runtime's timer queue, and its callback
        // holds this object, so a started timer is not collected.
        readonly System.Threading.Timer timer;

        public int Interval { get; set; }
        public bool Enabled { get; private set; }

        public Timer(int interval, Action action)
        {
            Interval = interval;
            this.action = action;
            timer = new System.Threading.Timer(state => Tick());
        }

        public void Start()
        {
            Enabled = true;
            timer.Change(Interval, Timeout.Infinite);
        }

        public void Stop()
        {
            Enabled = false;
            timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        // The next tick is planned only after the action has run, so ticks never overlap and a
        // Stop or a new Interval set inside the action takes effect at once.
        void Tick()
        {
            if (!Enabled) return;
            action();
            if (Enabled) timer.Change(Interval, Timeout.Infinite);
        }
    }
}
