// Phone platform stand-in for Xamarin.Forms 5.0.0.2662: the animation ticker, driven by a timer about every 16 ms.
using System.Threading;
using Xamarin.Forms.Internals;

namespace Platform
{
    internal sealed class StandInTicker : Ticker
    {
        private const int FrameMilliseconds = 16;

        private readonly object _lock = new object();
        private readonly object _frameLock = new object();
        private Timer _timer;

        protected override void EnableTimer()
        {
            lock (_lock)
            {
                if (_timer == null)
                {
                    _timer = new Timer(OnFrame, null, FrameMilliseconds, FrameMilliseconds);
                }
            }
        }

        protected override void DisableTimer()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void OnFrame(object state)
        {
            // Frames never overlap: a frame that comes while the last one still runs is dropped.
            if (!Monitor.TryEnter(_frameLock))
            {
                return;
            }

            try
            {
                SendSignals();
            }
            finally
            {
                Monitor.Exit(_frameLock);
            }
        }
    }
}
