using System;
using System.Diagnostics;
using System.Linq;

namespace Neodynamic.SDK.EPLPrinter
{
    /// <summary>
    /// Provides a date and time value that keeps advancing from the moment it was set.
    /// </summary>

    public class RealTimeClock
    {

        /// <summary>
        /// Defaults to DateTime.MinValue until Now is set.
        /// </summary>
        DateTime _dtNow;

        Stopwatch _oSw = new Stopwatch();


        /// <summary>
        /// Gets or sets the current DateTime; the returned value is the set value plus the time elapsed since it was set.
        /// </summary>

        public DateTime Now
        {
            get
            {
                // Before Now is ever set, the stopwatch has not started, so this returns
                // DateTime.MinValue unchanged.
                return _dtNow.Add(_oSw.Elapsed);
            }

            set
            {
                _dtNow = value;
                // Reset before Start so the elapsed time counts from this assignment only; for
                // example setting 10:00:00 and reading 90 seconds later gives 10:01:30.
                _oSw.Reset();
                _oSw.Start();
            }

        }


    }
}
