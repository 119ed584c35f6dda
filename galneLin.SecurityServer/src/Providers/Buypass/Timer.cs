using System;

namespace galneLin.SecurityServer.Providers.Buypass
{
    /// <summary>
    /// Class to get elapsed time from Start to End invokation
    /// </summary>
    public sealed class Timer
    {
        /// <summary>
        /// Timer start's when Start is invoked
        /// </summary>
        private DateTime start;
        /// <summary>
        /// End stops timer
        /// </summary>
        private bool isRunning;
        /// <summary>
        /// Initialized when End is invoked
        /// </summary>
        private TimeSpan timeSpan;

        /// <summary>
        /// Initializes a new instance of the <see cref="Timer"/> class.
        /// </summary>
        public Timer()
        {
            // End before any Start returns zero.
            this.timeSpan = TimeSpan.Zero;
        }

        /// <summary>
        /// Start's timer
        /// </summary>
        public void Start()
        {
            this.isRunning = true; 
            this.start = DateTime.Now;
        }

        /// <summary>
        /// Stops timer. Initializes timeSpan
        /// </summary>
        /// <returns></returns>
        public TimeSpan End()
        {
            // Only the first End after a Start measures anything. Later calls return the same span
            // until Start is called again.
            if (isRunning)
            {
                timeSpan = DateTime.Now - start;
                isRunning = false;
            }

            return timeSpan;
        }
    }
}
