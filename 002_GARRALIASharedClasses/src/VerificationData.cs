/*
 * Holds one verification measurement: the input channel, the level and frequency band, and output
 * readings stored in a dictionary keyed by an integer step. Ten properties expose steps 0 to 90 in
 * tens and return 0 for a step with no reading. OutputAtOptimateAmp picks the step equal to 100
 * minus the truncated input level. IsConform compares that reading with the input level plus or
 * minus a tolerance, and records a message in ConformValidationError when the reading falls
 * outside.
 */
using System;
using System.Collections.Generic;

namespace GARRALIA.SharedClasses
{
    public class VerificationData
    {
        public int m_id;
        public int m_sessionId;
        public int m_inputChannel;
        public int m_type;
        public bool m_finalVerification;
        public bool m_standardBand;
        public float m_inputLevel;
        public float m_inputFreqDown;
        public float m_inputFreqTop;
        public float m_temperature;
        public bool m_active;
        public DateTime m_timestamp;
        public int m_retry;
        private string m_ConformValidationError;

        /// <summary>
        /// Keys are not limited to the ten steps the properties use; SetOutputValue or the
        /// OutputValues setter can store any integer key.
        /// </summary>
        private Dictionary<int, float> m_outputValues = new Dictionary<int,float>();

        /// <summary>
        /// Only the final-verification flag is set here. Every other field keeps its default, and
        /// the output dictionary starts empty.
        /// </summary>
        public VerificationData(bool _finalVerification)
        {
            m_finalVerification = _finalVerification;
        }

        /// <summary>
        /// Adds or overwrites, so writing the same key twice keeps only the later value.
        /// </summary>
        public void SetOutputValue(int _key, float _value)
        {
            if (m_outputValues.ContainsKey(_key))
            {
                m_outputValues[_key] = _value;
            }
            else
            {
                m_outputValues.Add(_key, _value);
            }
        }

        /// <summary>
        /// The setter stores the caller's dictionary reference itself, so later changes through
        /// either reference affect both. Assigning null makes the step properties and
        /// SetOutputValue throw.
        /// </summary>
        public Dictionary<int, float> OutputValues
        {
            get { return m_outputValues; }
            set { m_outputValues = value; }
        }

        /// <summary>
        /// Each step property reads its key (0, 10 and so on up to 90) and returns 0 when the key
        /// is absent, so a missing reading cannot be told apart from a measured 0.
        /// </summary>
        public float m_output0dB
        {
            get
            {
                int key = 0;

                if (m_outputValues.ContainsKey(key))
                {
                    return m_outputValues[key];
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                SetOutputValue(0, value);
            }
        }

        public float m_output10dB
        {
            get
            {
                int key = 10;

                if (m_outputValues.ContainsKey(key))
                {
                    return m_outputValues[key];
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                SetOutputValue(10, value);
            }
        }

        public float m_output20dB
        {
            get
            {
                int key = 20;

                if (m_outputValues.ContainsKey(key))
                {
                    return m_outputValues[key];
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                SetOutputValue(20, value);
            }
        }

        public float m_output30dB
        {
            get
            {
                int key = 30;

                if (m_outputValues.ContainsKey(key))
                {
                    return m_outputValues[key];
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                SetOutputValue(30, value);
            }
        }

        public float m_output40dB
        {
            get
            {
                int key = 40;

                if (m_outputValues.ContainsKey(key))
                {
                    return m_outputValues[key];
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                SetOutputValue(40, value);
            }
        }

        public float m_output50dB
        {
            get
            {
                int key = 50;

                if (m_outputValues.ContainsKey(key))
                {
                    return m_outputValues[key];
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                SetOutputValue(50, value);
            }
        }

        public float m_output60dB
        {
            get
            {
                int key = 60;

                if (m_outputValues.ContainsKey(key))
                {
                    return m_outputValues[key];
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                SetOutputValue(60, value);
            }
        }

        public float m_output70dB
        {
            get
            {
                int key = 70;

                if (m_outputValues.ContainsKey(key))
                {
                    return m_outputValues[key];
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                SetOutputValue(70, value);
            }
        }

        public float m_output80dB
        {
            get
            {
                int key = 80;

                if (m_outputValues.ContainsKey(key))
                {
                    return m_outputValues[key];
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                SetOutputValue(80, value);
            }
        }

        public float m_output90dB
        {
            get
            {
                int key = 90;

                if (m_outputValues.ContainsKey(key))
                {
                    return m_outputValues[key];
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                SetOutputValue(90, value);
            }
        }

        public string ConformValidationError
        {
            get { return m_ConformValidationError; }
            set { m_ConformValidationError = value; }
        }


        /// <summary>
        /// p_retry is a second way to reach the public field m_retry; both read and write the same
        /// value.
        /// </summary>
        public int p_retry
        {
            get { return m_retry; }
            set { m_retry = value; }
        }

        /// <summary>
        /// The cast truncates toward zero before the subtraction: an input level of 72.9 gives 100
        /// - 72 = 28.
        /// </summary>
        public int OptimateAmp
        {
            get
            {
                return 100 - (int)m_inputLevel;
            }
        }

        /// <summary>
        /// Maps the truncated input level to the step 100 minus that level: 100 reads step 0, 70
        /// reads step 30 and 10 reads step 90. Any other truncated level, such as 0, 95 or 105,
        /// returns 0 without touching the dictionary.
        /// </summary>
        public float OutputAtOptimateAmp
        {
            get
            {
                switch ((int)m_inputLevel)
                {
                    case 100:
                        return m_output0dB;
                    case 90:
                        return m_output10dB;
                    case 80:
                        return m_output20dB;
                    case 70:
                        return m_output30dB;
                    case 60:
                        return m_output40dB;
                    case 50:
                        return m_output50dB;
                    case 40:
                        return m_output60dB;
                    case 30:
                        return m_output70dB;
                    case 20:
                        return m_output80dB;
                    case 10:
                        return m_output90dB;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// With input level 70 and tolerance 2, the accepted range is 68 to 72, so a reading of 73
        /// fails and sets the message. A level whose truncated value is not a multiple of 10 from
        /// 10 to 100 is compared with a measured 0. For example, 85 with tolerance 2 fails, and
        /// would pass only once the tolerance reaches 85. Levels of 0 or below always conform, and
        /// a passing call does not clear an earlier message.
        /// </summary>
        public bool IsConform(float _tolerance)
        {
            bool isConform = true;
            float measuredValue = OutputAtOptimateAmp;
            float lowerLimit = m_inputLevel - _tolerance; // tolerance can be + or -
            float higherLimit = m_inputLevel + _tolerance;

            // is level is not 0db compare 
            if (m_inputLevel > 0)
            {
                // The bounds are inclusive: a reading exactly equal to either limit passes.
                if (measuredValue < lowerLimit || measuredValue > higherLimit)
                {
                    isConform = false;
                    ConformValidationError = String.Format("Measured value of {0} on channel {1} for signal {2} is outside the accepted range ({3}-{4}).", measuredValue, m_inputChannel, m_inputLevel, lowerLimit, higherLimit);
                }
            }

            return isConform;
        }
    }
}
