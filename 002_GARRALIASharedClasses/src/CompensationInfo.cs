/*
 * Stores one set of calibration values: an upper and lower frequency, float amplitude values for
 * three stages at fixed dB steps, a vgnd value and a mixer value, two calibration dates, two
 * integer pot settings and a signature byte. Every member is a private field behind a plain
 * get/set property, with no checks and no derived values. CalibrationData inherits all of these
 * and adds identity fields, so the same values travel with each stored calibration record.
 */
using System;

namespace GARRALIA.SharedClasses
{
    public class CompensationInfo
    {
        //starting value of signature is 49
        //everytime data structure changes add 1
        private byte m_signature = 49;
        public byte p_signature
        {
            get { return m_signature; }
            set { m_signature = value; }
        }

        /// <summary>
        /// The two frequencies have independent setters, and no ordering between upper and lower is
        /// enforced here.
        /// </summary>
        private int m_upperFrequency;
        public int p_upperFrequency
        {         
            get { return m_upperFrequency; }
            set { m_upperFrequency = value; }
        }

        private int m_lowerFrequency;
        public int p_lowerFrequency
        {
            get { return m_lowerFrequency; }
            set { m_lowerFrequency = value; }
        }

        /// <summary>
        /// Stage 1 keeps a separate value per channel for channels 1 to 3, but only at 0 dB and 30
        /// dB, which gives six fields.
        /// </summary>
        private float m_Stage1Ch1Amp0dB;
        public float p_stage1Ch1Amp0dB
        {
            get { return m_Stage1Ch1Amp0dB; }
            set { m_Stage1Ch1Amp0dB = value; }
        }

        private float m_Stage1Ch1Amp30dB;
        public float p_stage1Ch1Amp30dB
        {
            get { return m_Stage1Ch1Amp30dB; }
            set { m_Stage1Ch1Amp30dB = value; }
        }

        private float m_Stage1Ch2Amp0dB;
        public float p_stage1Ch2Amp0dB
        {
            get { return m_Stage1Ch2Amp0dB; }
            set { m_Stage1Ch2Amp0dB = value; }
        }

        private float m_Stage1Ch2Amp30dB;
        public float p_stage1Ch2Amp30dB
        {
            get { return m_Stage1Ch2Amp30dB; }
            set { m_Stage1Ch2Amp30dB = value; }
        }

        private float m_Stage1Ch3Amp0dB;
        public float p_stage1Ch3Amp0dB
        {
            get { return m_Stage1Ch3Amp0dB; }
            set { m_Stage1Ch3Amp0dB = value; }
        }

        private float m_Stage1Ch3Amp30dB;
        public float p_stage1Ch3Amp30dB
        {
            get { return m_Stage1Ch3Amp30dB; }
            set { m_Stage1Ch3Amp30dB = value; }
        }

        /// <summary>
        /// Stages 2 and 3 each keep one value per step at 0, 10, 20 and 30 dB, with no per-channel
        /// split.
        /// </summary>
        private float m_Stage2Amp0dB;
        public float p_stage2Amp0dB
        {
            get { return m_Stage2Amp0dB; }
            set { m_Stage2Amp0dB = value; }
        }

        private float m_Stage2Amp10dB;
        public float p_stage2Amp10dB
        {
            get { return m_Stage2Amp10dB; }
            set { m_Stage2Amp10dB = value; }
        }

        private float m_Stage2Amp20dB;
        public float p_stage2Amp20dB
        {
            get { return m_Stage2Amp20dB; }
            set { m_Stage2Amp20dB = value; }
        }

        private float m_Stage2Amp30dB;
        public float p_stage2Amp30dB
        {
            get { return m_Stage2Amp30dB; }
            set { m_Stage2Amp30dB = value; }
        }

        private float m_Stage3Amp0dB;
        public float p_stage3Amp0dB
        {
            get { return m_Stage3Amp0dB; }
            set { m_Stage3Amp0dB = value; }
        }

        private float m_Stage3Amp10dB;
        public float p_stage3Amp10dB
        {
            get { return m_Stage3Amp10dB; }
            set { m_Stage3Amp10dB = value; }
        }

        private float m_Stage3Amp20dB;
        public float p_stage3Amp20dB
        {
            get { return m_Stage3Amp20dB; }
            set { m_Stage3Amp20dB = value; }
        }

        private float m_Stage3Amp30dB;
        public float p_stage3Amp30dB
        {
            get { return m_Stage3Amp30dB; }
            set { m_Stage3Amp30dB = value; }
        }

        /// <summary>
        /// Only a 0 dB value exists for vgnd, unlike the stepped stage values above.
        /// </summary>
        private float m_vgnd_0dB;
        public float p_vgnd_0dB
        {
            get { return m_vgnd_0dB; }
            set { m_vgnd_0dB = value; }
        }


        private float m_mixer;
        public float p_mixer
        {
            get { return m_mixer; }
            set { m_mixer = value; }
        }

        /// <summary>
        /// DateTime is a value type, so both calibration dates read as DateTime.MinValue until
        /// assigned, never null.
        /// </summary>
        private DateTime m_current_calibration;
        public DateTime p_current_calibration
        {
            get { return m_current_calibration; }
            set { m_current_calibration = value; }
        }

        private DateTime m_next_calibration;
        public DateTime p_next_calibration
        {
            get { return m_next_calibration; }
            set { m_next_calibration = value; }
        }

        /// <summary>
        /// The pot values are plain ints with no range limit applied here.
        /// </summary>
        private int m_pot1;
        public int p_pot1
        {
            get { return m_pot1; }
            set { m_pot1 = value; }
        }


        private int m_pot2;
        public int p_pot2
        {
            get { return m_pot2; }
            set { m_pot2 = value; }
        }
    }
}
