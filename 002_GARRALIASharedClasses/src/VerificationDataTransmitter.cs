/*
 * Carries one record holding a session id, a level number and value, and two float readings taken
 * before and after an intervention, each behind a plain get/set property. There is no constructor
 * or validation, so every field starts at 0. Nothing ties SessionId to any session object beyond
 * the integer itself.
 */
namespace GARRALIA.SharedClasses
{
    public class VerificationDataTransmitter
    {
        private int m_id;
        private int m_sessionId;
        private int m_levelNumber;
        private int m_levelValue;
        private float m_beforeIntervention;
        private float m_afterIntervention;

        public int Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public int SessionId
        {
            get { return m_sessionId; }
            set { m_sessionId = value; }
        }

        public int LevelNumber
        {
            get { return m_levelNumber; }
            set { m_levelNumber = value; }
        }

        public int LevelValue
        {
            get { return m_levelValue; }
            set { m_levelValue = value; }
        }

        public float BeforeIntervention
        {
            get { return m_beforeIntervention; }
            set { m_beforeIntervention = value; }
        }

        public float AfterIntervention
        {
            get { return m_afterIntervention; }
            set { m_afterIntervention = value; }
        }

    }
}
