/*
 * Fills a measurement record with random rms and peak values, fixed device settings and the
 * identifiers of a given node. Generate sets every public field and stamps the current local time.
 */
using System;
using System.Data.SQLite;

namespace MiveDor.Base
{
    class USBasicMeasurement
    {
        public int nodeId;
        public bool isManual;
        public float rms;
        public float peak;

        public String softId;
        public int sensitivity;
        public int filter;
        public int resonant;
        public int mixer;
        public DateTime timestamp;

        public int sensorSerial;
        public int equipmentSerial;

        public int operatorId;

        /// <summary>
        /// Shared by all instances, so repeated calls draw from one sequence rather than reseeding.
        /// </summary>
        static Random r = new Random();
        public void Generate(Node node)
        {
            bool generate = true;
            isManual = false;
            
            // Each draw is 0.0 to 79.9 in steps of 0.1. A pair is only taken when the first draw
            // exceeds the second, with the smaller as rms. Looping continues while either value is
            // zero.
            while (generate)
            {
                float f1 = (r.Next(800)) / 10f;
                float f2 = (r.Next(800)) / 10f;

                if (f1 > f2)
                {
                    rms = f2;
                    peak = f1;
                }

                if ((rms != 0) && (peak != 0))
                    generate = false;
            }


            nodeId = node.m_id;
            softId = node.m_softId;
            // Integer division gives 0 to 70 in steps of 10; for example, 57 becomes 5, then 50.
            sensitivity = ((r.Next(80)) / 10)*10;
            filter = 1;
            resonant = 40000;
            mixer = 38400;
            timestamp = DateTime.Now;
            sensorSerial = 1000;
            equipmentSerial = 270090003;
            operatorId = 1;
        }
    }
}
