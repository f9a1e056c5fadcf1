/*
 * A plain record of public fields with no behaviour. m_pcbId is a nullable long, so it can be
 * null, while every other numeric field defaults to 0.
 */
using System;
using GARRALIA.SharedClasses.Enums;

namespace GARRALIA.SharedClasses
{
    public class Pcb
    {
        public PcbType m_pcbType;
        public int m_id;
        public int m_userId;
        public int m_issue;
        public Int64 m_equipNr;
        public int m_pcbNr;
        public long? m_pcbId;
        public string m_pcbSerialId;
        public int m_batchNr;
        public int m_batchMonth;
        public int m_batchYear;
        public DateTime m_datetime;
        public bool m_active;
        public string m_comment;

    }
}
