/*
 * Holds a list of VerificationData items and decides whether the set as a whole is conform.
 * IsConform checks each item against a tolerance chosen by its standard-band flag. Items measured
 * at input level 10 get a second try with a wider tolerance. It then range-checks a ground voltage
 * against CalibrationTresholds. Each call clears the error and warning text and fills it again, so
 * the properties describe only the latest check.
 */
using System;
using System.Collections.Generic;

namespace GARRALIA.SharedClasses
{
    public class VerificationDataCollection : List<VerificationData>
    {
        private string m_ConformValidationError;
        private string m_ConformValidationWarning;


        /// <summary>
        /// After the first item fails, isConform stays false and every later item is skipped. For
        /// example, if items A, B and C give pass, fail, fail, the error text names only B.
        /// </summary>
        public bool IsConform(float _Tolerance,int specificChannel, float? _VGND_0db, float _Tolerance10db, float _ToleranceAudio, float _ToleranceAudio10db)
        {
            bool isConform = true;   // allways start conform and test for error
            this.ConformValidationError = String.Empty;
            this.ConformValidationWarning = String.Empty;

            foreach (VerificationData data in this)
            {
                    if (isConform == true)
                    {
                        // If an input-level-10 item passes only with the wider tolerance, it adds
                        // a warning instead of an error and checking goes on. For example, with a
                        // wider standard tolerance of 3, the warning ends in "retry OK with
                        // tolerance of 3db".
                        if (data.m_inputLevel == 10)
                        {
                            isConform = data.IsConform(data.m_standardBand ? _Tolerance : _ToleranceAudio);
                            if (!isConform)
                            {
                                // check a second time with larger tolerance
                                isConform = data.IsConform(data.m_standardBand ? _Tolerance10db : _ToleranceAudio10db);
                                if (!isConform)
                                {
                                    ConformValidationError += data.ConformValidationError + " ";
                                }
                                else
                                {
                                    ConformValidationWarning += data.ConformValidationError + " Verification retry OK with tolerance of " + (data.m_standardBand ? _Tolerance10db : _ToleranceAudio10db) + "db";
                                }
                            }
                        }
                        else
                        {
                            isConform = data.IsConform(data.m_standardBand ? _Tolerance : _ToleranceAudio);
                            if (!isConform)
                            {
                                ConformValidationError += data.ConformValidationError + " ";
                            }
                        }
                    }
            }
            // check if Vgnd is in the right range
            if (_VGND_0db != -1 && (_VGND_0db < CalibrationTresholds.VGND_MIN || _VGND_0db > CalibrationTresholds.VGND_MAX))
            {
                // Passing -1 skips this check. A null value also skips it, because lifted
                // comparisons with null are false. An out-of-range value fails the result even
                // when every item passed.
                isConform = false;
                ConformValidationError += String.Format("VGND_0db of {0} is outside the accepted range ({1}-{2}).", _VGND_0db, CalibrationTresholds.VGND_MIN, CalibrationTresholds.VGND_MAX);
            }
            return isConform;
        }

        public string ConformValidationError
        {
            get { return m_ConformValidationError; }
            set { m_ConformValidationError = value; }
        }
        public string ConformValidationWarning
        {
            get { return m_ConformValidationWarning; }
            set { m_ConformValidationWarning = value; }
        }
    }
}
