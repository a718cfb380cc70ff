/*
 * Wraps the Windows multimedia timer from winmm.dll as a component that raises Elapsed handlers
 * every Interval milliseconds, or only once when AutoReset is off. Start registers a native
 * callback with timeSetEvent and keeps the managed delegate alive through a GCHandle. Stop and
 * Dispose kill the native timer through stop and release that handle. m_id holds the native timer
 * id and also serves as the running flag. Each tick runs timerCallback, which queues the handlers
 * on the sync target with BeginInvoke when that target needs it, and otherwise calls them
 * directly.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

[DefaultProperty("Interval"), DefaultEvent("Elapsed")]
public sealed class MultimediaTimer : Component
{
    [DllImport("winmm.dll", SetLastError = true)]
    private static extern int timeGetDevCaps(out TimeCaps lpTimerCaps, int uSize);
    [DllImport("winmm.dll", SetLastError = true)]
    private static extern int timeSetEvent(int uDelay, int uResolution, TimeProc lpTimeProc, IntPtr dwUser, TimerMode fuEvent);
    [DllImport("winmm.dll", SetLastError = true)]
    private static extern int timeKillEvent(int uTimerID);
    /// <summary>
    /// Signature of the native callback. The instance passed to timeSetEvent must stay reachable
    /// for as long as the native timer exists, and m_refcopy keeps it so.
    /// </summary>
    private delegate void TimeProc(int uID, int uMsg, IntPtr dwUser, IntPtr dw1, IntPtr dw2);
    private struct TimeCaps
    {
        public int PeriodMin;
        public int PeriodMax;
    }
    private enum TimerMode
    {
        OneShot = 0,
        Periodic = 1
    }

    // Fields
    private int m_id;
    /// <summary>
    /// Interval in milliseconds, 1000 by default.
    /// </summary>
    private int m_interval = 0x3e8;
    private bool m_periodic = true;
    private GCHandle m_refcopy;
    private ISynchronizeInvoke m_syncObject;
    /// <summary>
    /// Argument array for BeginInvoke, built once in SetSyncTarget as the sender plus empty event
    /// args, so ticks do not allocate it.
    /// </summary>
    private object[] m_syncObjectEventArgs;
    private bool m_disposed;        
    private static readonly object EventElapsed = new object();

    public MultimediaTimer()
    {
    }

    public int GetInterval()
    {
        return m_interval;
    }

    public void SetInterval(int value)
    {
        if (m_interval == value)
        {
            return;
        }

        // The valid range is 1 to the device's PeriodMax, which is queried from winmm on every
        // check.
        if (value <= 0 || value > GetMaxResolution())
        {
            throw new ArgumentOutOfRangeException("Timer.Interval", value, "Timer interval must be between 1 and " + GetMaxResolution().ToString());
        }

        // A running native timer cannot change its delay, so it is killed and created again with
        // the new interval.
        if (IsRunning())
        {
            Stop();
            m_interval = value;
            Start();
        }
        else
        {
            m_interval = value;
        }
    }

    public bool GetAutoReset()
    {
        return m_periodic;
    }

    public void SetAutoReset(bool value)
    {
        if (m_periodic != value)
        {
            if (IsRunning())
            {
                Stop();
                m_periodic = value;
                Start();
            }
            else
            {
                m_periodic = value;
            }
        }
    }

    public ISynchronizeInvoke GetSyncTarget()
    {
        // In the designer, when no target is set yet, the root component of the design surface is
        // adopted as the sync target if it implements ISynchronizeInvoke.
        if ((m_syncObject == null) && DesignMode)
        {
            System.ComponentModel.Design.IDesignerHost host = this.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
            if (host != null)
            {
                m_syncObject = host.RootComponent as System.ComponentModel.ISynchronizeInvoke;
            }
        }
        return m_syncObject;
    }

    public void SetSyncTarget(ISynchronizeInvoke value)
    {
        if (m_syncObject != value)
        {
            m_syncObjectEventArgs = ((value != null) ? new object[] { this, System.EventArgs.Empty } : null);
            m_syncObject = value;
        }
    }

    public bool IsRunning()
    {
        return (m_id != 0);
    }

    public void SetEnabled(bool value)
    {
        if (DesignMode)
        {
            // Design mode never creates a native timer; the value only marks the component as
            // enabled or disabled.
            m_id = (value ? -2 : 0);
        }
        else if (IsRunning())
        {
            if (!value)
            {
                Stop();
            }
        }
        else if (value)
        {
            Start();
        }
    }

    public static int GetMaxResolution()
    {
        TimeCaps caps;
        timeGetDevCaps(out caps, 8);
        return caps.PeriodMax;
    }

    public void AddElapsedHandler(System.EventHandler value)
    {
        this.Events.AddHandler(EventElapsed, value);
    }

    public void RemoveElapsedHandler(System.EventHandler value)
    {
        this.Events.RemoveHandler(EventElapsed, value);
    }

    public void Start()
    {
        if (DesignMode || IsRunning())
        {
            return;
        }

        if (m_disposed)
        {
            throw new ObjectDisposedException(base.GetType().Name, "Cannot start, this timer has been already disposed");
        }

        // The delegate is wrapped in a GCHandle before timeSetEvent, so the garbage collector
        // cannot reclaim it while native code holds its function pointer.
        TimeProc proc = new TimeProc(timerCallback);
        m_refcopy = GCHandle.Alloc(proc);
        // A resolution of 0 asks winmm for the greatest accuracy it can give.
        m_id = timeSetEvent(m_interval, 0, proc, IntPtr.Zero, m_periodic ? TimerMode.Periodic : TimerMode.OneShot);

        // timeSetEvent returns 0 on failure. The handle is freed, and m_id stays 0, so IsRunning
        // remains false.
        if (m_id == 0)
        {
            m_refcopy.Free();
            throw new System.InvalidOperationException("Error occured while starting the timer, make sure the interval is set between System.Timers.Timer.MinInterval and System.Timers.Timer.MaxInterval");
        }
    }

    public void Stop()
    {
        if (DesignMode)
        {
            m_id = 0;
        }
        else
        {
            stop();
        }
    }

    private void stop()
    {
        if (!IsRunning())
        {
            return;
        }

        timeKillEvent(m_id);

        if (m_refcopy.IsAllocated)
        {
            m_refcopy.Free();
        }

        // m_id is cleared last, so IsRunning stays true until both the native timer and the handle
        // are gone.
        m_id = 0;
    }

    private void timerCallback(int uID, int uMsg, IntPtr dwUser, IntPtr dw1, IntPtr dw2)
    {
        // Ignores ticks whose id is no longer current, such as a late callback from a timer that
        // stop has already killed.
        if (m_id != uID)
        {
            return;
        }

        // A one-shot timer fires only once, so it is marked stopped here and its delegate
        // released, which lets a later Start create a new timer.
        if (!m_periodic)
        {
            m_id = 0;

            if (m_refcopy.IsAllocated)
            {
                m_refcopy.Free();
            }
        }

        System.EventHandler ev = (System.EventHandler)Events[EventElapsed];

        if (ev != null)
        {
            // When the sync target lives on another thread, the handlers are queued with
            // BeginInvoke and this callback does not wait for them. Otherwise they run on the
            // callback's own thread.
            if (m_syncObject != null && m_syncObject.InvokeRequired)
            {
                m_syncObject.BeginInvoke(ev, m_syncObjectEventArgs);
            }
            else
            {
                ev(this, System.EventArgs.Empty);
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The native timer is killed on both the disposing and the finalizer paths. m_disposed
        // then makes any later Start throw.
        stop();
        m_disposed = true;

        if (disposing)
        {
            m_syncObject = null;
            m_syncObjectEventArgs = null;
        }

        base.Dispose(disposing);
    }
}
