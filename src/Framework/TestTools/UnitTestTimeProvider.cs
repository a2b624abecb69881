/*
 * Time source for tests where Now and RequestTime can be fixed; when unset, RequestTime follows
 * Now and Now follows the system clock.
 */
using System;

namespace EPiServer.Framework.TestTools
{
    internal class UnitTestTimeProvider : ITimeProvider
    {
        private DateTime? _now;
        private DateTime? _requestTime;

        public UnitTestTimeProvider()
        {
        }

        public UnitTestTimeProvider(DateTime now)
        {
            _now = now;
        }

        public virtual DateTime RequestTime
        {
            get
            {
                return _requestTime ?? Now;
            }
            set
            {
                _requestTime = value;
            }
        }

        /// <summary>
        /// Derived from Now, so fixing Now fixes UtcNow too; a fixed value of unspecified kind is
        /// treated as local time by ToUniversalTime.
        /// </summary>
        public virtual DateTime UtcNow => Now.ToUniversalTime();

        public virtual DateTime Now
        {
            get
            {
                return _now ?? DateTime.Now;
            }
            set
            {
                _now = value;
            }
        }

        /// <summary>
        /// Clears both overrides, returning Now to the system clock and RequestTime to Now.
        /// </summary>
        public void Reset()
        {
            _now = null;
            _requestTime = null;
        }
    }
}
