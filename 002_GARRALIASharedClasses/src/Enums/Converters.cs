using System;
using GARRALIA.SharedClasses.Enums;

namespace GARRALIA.SharedClasses.Enums
{
    public class Converters
    {
        /// <summary>
        /// Method converting the incoming 'imageTypeCode' value to the corresponding 'UpdateImageType'.
        /// </summary>
        public static UpdateImageType toUpdateImageType(string imageTypeCode)
        {
            UpdateImageType returnValue = UpdateImageType.UNKNOWN;
            try
            {
                returnValue = (UpdateImageType)Enum.Parse(typeof(UpdateImageType), imageTypeCode, true);
            }
            catch (Exception) { }
            return returnValue;
        }

    }
}
