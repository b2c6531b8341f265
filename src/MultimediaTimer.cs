using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace DriveRecorderViewer {

    /// <summary>
    /// Wraps the winmm multimedia timer, which raises Elapsed on a system timer thread unless
    /// SynchronizingObject marshals it to a UI thread.
    /// </summary>
    [DefaultEvent("Elapsed")]
    [DefaultProperty("Interval")]
    public class MultimediaTimer : Component {
        // This event is fired when the timer reaching the preset interval.
        private static readonly object EventElapsed = new object();

        // Unique identifier which reserved by system.
        private int timerId;

        // Handle which keeps the callback delegate alive while the timer runs.
        private GCHandle callback;

        // The object which synchronizes event handler.
        private ISynchronizeInvoke syncObj;

        private object[] invokeArgs;

        // Resource cleanup flag.
        private bool disposed;

        // Guards timerId and callback between the timer thread and the caller's thread.
        private readonly object syncRoot = new object();

        // The constructor.
        public MultimediaTimer() {
            this.InitializeComponent();
        }

        private void InitializeComponent() {
        }

        // The interval in millisecond.  Default is 1000ms.
        [DefaultValue(1000)]
        [Category("Behavior")]
        [Description("タイマの間隔。")]
        public int Interval {
            get {
                return this.interval;
            }
            set {
                // The upper bound comes from timeGetDevCaps on every set, so it reflects the
                // running system.
                if (value <= 0 || value > MultimediaTimer.MaximumInterval) {
                    throw new ArgumentOutOfRangeException("value", value, "Faild! MultimediaTimer.MaximumInterval");
                }
                // The native timer keeps the delay it was created with, so a running timer is
                // recreated to apply the new interval.
                if (this.Enabled) {
                    this.Stop();
                    this.interval = value;
                    this.Start();
                }
                else {
                    this.interval = value;
                }
            }
        }

        private int interval = 1000;

        // The value indicates whether repeat the timer.
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Elapsed イベントを繰り返し発生させる場合は true。")]
        public bool AutoReset {
            get {
                return this.autoReset;
            }
            set {
                // The one-shot or periodic mode is fixed when the native event is created, so a
                // running timer is restarted.
                if (this.autoReset != value) {
                    if (this.Enabled) {
                        this.Stop();
                        this.autoReset = value;
                        this.Start();
                    }
                    else {
                        this.autoReset = value;
                    }
                }
            }
        }

        private bool autoReset = true;

        // The object which has an ISynchronizeInvoke interface to synchronize the events.
        // Typically we use form instance.  Default is null.
        [DefaultValue((string)null)]
        [Category("Behavior")]
        [Description("同期処理を行うオブジェクト")]
        public ISynchronizeInvoke SynchronizingObject {
            get {
                // At design time the root component, usually the form, is taken as the default
                // synchronizing object.
                if (this.syncObj == null && this.DesignMode) {
                    IDesignerHost host = this.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
                    if (host != null) {
                        this.syncObj = host.RootComponent as ISynchronizeInvoke;
                    }
                }
                return this.syncObj;
            }
            set {
                if (this.syncObj != value) {
                    // Arguments are built once here so each marshalled tick reuses the same array.
                    this.invokeArgs = (value == null) ? null : (new Object[] { this, EventArgs.Empty });
                    this.syncObj = value;
                }
            }
        }

        // The value which indicates whether the timer runs.
        // And it sets on/off of a timer.
        [Category("Behavior")]
        [Description("タイマを実行するかどうかを示します。")]
        [DefaultValue(false)]
        public bool Enabled {
            get {
                // The timer counts as running whenever an id is held; the design-time path stores
                // -2 only as a marker.
                return (this.timerId != 0);
            }
            set {
                if (this.DesignMode) {
                    // No native timer is created in the designer; only the on/off state is
                    // recorded for serialization.
                    this.timerId = value ? -2 : 0;
                    return;
                }
                if (this.Enabled) {
                    if (!value) {
                        this.Stop();
                    }
                }
                else if (value) {
                    this.Start();
                }
            }
        }

        // The maximum value of timer interval of this class.
        public static int MaximumInterval {
            get {
                TimeCaps timecaps;
                // 8 is the byte size of TimeCaps, two 32-bit ints.
                MultimediaTimer.GetDeviceCaps(out timecaps, 8);
                return timecaps.Max;
            }
        }

        // This event is fired when the timer reaches the preset interval.
        // Note that the timing is stochastic.
        [Description("指定した間隔が経過すると発生します。")]
        [Category("Behavior")]
        public event EventHandler Elapsed {
            add {
                this.Events.AddHandler(EventElapsed, value);
            }
            remove {
                this.Events.RemoveHandler(EventElapsed, value);
            }
        }

//==========================================================================
//
// public methods
//
//==========================================================================
        // Start the timer.
        public void Start() {
            if (this.DesignMode) {
                // As the Enabled setter does in the designer: only the on state is recorded.
                this.timerId = -2;
                return;
            }
            if (this.Enabled) {
                return;
            }
            if (this.disposed) {
                throw new ObjectDisposedException("MultimediaTimer", "Cannot access to the disposed object.");
            }

            TickedCallback ticked = this.OnTicked;
            // A first tick that arrives before timerId is assigned waits on the lock, so it is
            // not dropped as a tick of another timer.
            lock (this.syncRoot) {
                // The native side holds only a raw function pointer, so the delegate must stay
                // alive until the timer is killed.
                this.callback = GCHandle.Alloc(ticked);
                // Resolution 0 asks for the finest available accuracy; a zero id means the system
                // refused to create the timer.
                this.timerId = MultimediaTimer.SetTimeEvent(this.interval, 0, ticked, IntPtr.Zero/* User defined data which passed to the callback. */, this.autoReset ? TimerEventTypes.Periodic : TimerEventTypes.OneShot);
                if (this.timerId == 0) {
                    // Release the handle on failure, or the delegate would stay rooted with no
                    // timer to free it later.
                    this.callback.Free();
                    throw new InvalidOperationException("The timer initialization is failed.");
                }
            }
        }

        // Stop the timer.
        public void Stop() {
            if (this.DesignMode) {
                this.timerId = 0;
            }
            else {
                this.StopInternal();
            }
        }

//==========================================================================
//
// protected virtual methods.
//
//==========================================================================
        // Discard the unmanaged timer and invoke base class' dispose.
        protected override void Dispose(bool disposing) {
            // The native timer is killed even when called from a finalizer, since its callback
            // would otherwise outlive the object.
            this.StopInternal();
            if (disposing) {
                this.syncObj = null;
                this.invokeArgs = null;
            }
            this.disposed = true;
            base.Dispose(disposing);
        }

//==========================================================================
//
// private methods.
//
//==========================================================================
        // Stop the timer and discard the unmanaged timer.
        private void StopInternal() {
            lock (this.syncRoot) {
                if (!this.Enabled) {
                    return;
                }
                // Kill before freeing the handle so no tick can arrive through a released delegate.
                MultimediaTimer.KillTimeEvent(this.timerId);
                if (this.callback.IsAllocated) {
                    this.callback.Free();
                }
                this.timerId = 0;
            }
        }

        // The callback function to regulate by unmanaged timer.
        private void OnTicked(int id, int uiNo, IntPtr user, IntPtr reserved1, IntPtr reserved2) {
            lock (this.syncRoot) {
                // Drops ticks from an earlier timer whose id no longer matches, for example after
                // a restart.
                if (id != this.timerId) {
                    return;
                }

                // If the timer is on single mode, we mark it as stopped state.
                if (!this.autoReset) {
                    // A one-shot timer fires once, so it is marked stopped before handlers run,
                    // letting them call Start again.
                    this.timerId = 0;
                    if (this.callback.IsAllocated) {
                        this.callback.Free();
                    }
                }
            }

            EventHandler raiseEvent = (EventHandler)this.Events[EventElapsed];
            if (raiseEvent != null) {
                if (this.syncObj != null && this.syncObj.InvokeRequired) {
                    // Invoke blocks this timer thread until the UI thread has run the handlers.
                    this.syncObj.Invoke(raiseEvent, this.invokeArgs);
                }
                else {
                    raiseEvent(this, EventArgs.Empty);
                }
            }
        }

//==========================================================================
//
// static methods.
//
//==========================================================================
        // Internal delegate.
        private delegate void TickedCallback(int id, int uiNo, IntPtr user, IntPtr reserved1, IntPtr reserved2);

        // System resource of hardware.
        private struct TimeCaps {
            public int Min;
            public int Max;
        }

        /// <summary>
        /// The values are used as exclusive modes; OneShot is zero, so it cannot be tested as a set
        /// bit.
        /// </summary>
        [Flags]
        private enum TimerEventTypes {
            // Event occurs once, after the delay.
            OneShot = 0x0,

            // Event occurs once per interval.
            Periodic = 0x1,
        }

        // Retrieve the timer system resource.
        [DllImport("winmm.dll", EntryPoint = "timeGetDevCaps")]
        private static extern int GetDeviceCaps(out TimeCaps ptc, int cbtc);

        // The time-out event is periodic, which means that the uDelay parameter
        // specifies the period of the event. The event occurs every uDelay
        // milliseconds.  Otherwise, the event is a single time event that occurs
        // after uDelay milliseconds.
        [DllImport("winmm.dll", EntryPoint = "timeSetEvent")]
        private static extern int SetTimeEvent(int delay, int resolution, TickedCallback ticked, IntPtr user, TimerEventTypes type);

        [DllImport("winmm.dll", EntryPoint = "timeKillEvent")]
        private static extern int KillTimeEvent(int id);
    }
}
