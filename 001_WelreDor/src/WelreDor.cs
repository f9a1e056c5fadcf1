using System.Data.Common;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Newtonsoft.Json;

using GARRALIA.SharedClasses;

namespace WelreDor
{
    /// <summary>
    /// RMS level indicator
    /// </summary>
    public enum rmsIndicator
    {
        /// <summary>
        /// RMS not valid
        /// </summary>
        rmsNotValid = -1,

        /// <summary>
        /// RMS low
        /// </summary>
        rmsLow = 0,
        
        /// <summary>
        /// RMS OK
        /// </summary>
        rmsOk,

        /// <summary>
        /// RMS High
        /// </summary>
        rmsHigh
    }

    /// <summary>
    /// Defines a delegate for a method that handles the welreDorTransfertProgress event
    /// </summary>
    public delegate void welreDorTransfertProgress(int transferredBytes, int totalBytes, string msg);

    /// <summary>
    /// Defines a delegate for a method that handles the welreDorTransfertFile event
    /// </summary>
    public delegate void welreDorTransfertFile(int fileNum, int NbfileTotal, string fileName);

    /// <summary>
    /// Defines a delegate for a method that handles the welreDorException event
    /// </summary>
    public delegate void welreDorException(string message);

    /// <summary>
    /// Defines a delegate for a method that handles the welreDorMeasurementProgress event
    /// </summary>
    public delegate void welreDorMeasurementProgress(int percent);

    /// <summary>
    /// Defines a delegate for a method that handles the welreDorMessage event
    /// </summary>
    public delegate void welreDorMessage(string message, GARRALIA.SharedClasses.Enums.LogLevel loglevel = GARRALIA.SharedClasses.Enums.LogLevel.Verbose);

    /// <summary>
    /// Defines a delegate for a method that handles the DelegateDoEvents event
    /// </summary>
    public delegate void DelegateDoEvents();
}
