using System;

namespace CommonUtilities.PanelConfig
{
    /// <summary>
    /// A download of the panel's configuration failed; error says why.
    /// </summary>
    public class WSDownloadException : Exception
    {
        public enum DL_Errors
        {
            WSCantOpenError,
            WSLoginIncorrect,
            WSCantLoadError,
            WSWsChanged,
            WSUnsupportedVersionError,
            WSUnknownVersionError,
        }

        public DL_Errors error;

        public WSDownloadException(DL_Errors error)
            : base(error.ToString())
        {
            this.error = error;
        }
    }
}
