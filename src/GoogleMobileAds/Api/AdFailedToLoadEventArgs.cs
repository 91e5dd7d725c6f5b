using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Defines event arguments for a failed ad load.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string Message { get; set; }
    }
}
