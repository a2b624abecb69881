using System;
using System.Collections.Generic;

namespace EPiServer.Commerce.TestTools
{
    /// <summary>
    /// Test result.
    /// </summary>
    [Serializable]
    public class TestResult
    {
        /// <summary>
        /// Gets or sets Duration.
        /// </summary>
        public long Duration { get; set; }

        /// <summary>
        /// Gets or sets Errors.
        /// </summary>
        public IEnumerable<Exception> Errors { get; set; }

        /// <summary>
        /// Gets or sets SlowerThreshold.
        /// </summary>
        public int SlowerThreshold { get; set; }

        /// <summary>
        /// Gets or sets FasterThreshold.
        /// </summary>
        public int FasterThreshold { get; set; }
    }
}
