/*
 * Records samples of a set of CAN signals into fixed-size buffers, started and stopped by a
 * trigger signal. Items and the trigger are registered first. InitLog then allocates one buffer
 * per item and snapshots the trigger. Each Log call moves the state from WAITING to RUNNING once
 * the trigger leaves its initial raw value, stores one sample per item, and notes each trigger
 * change as a Transition. Recording ends when the trigger returns to its initial value or the
 * buffers are full.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace CanTest
{
    public class cLogger
    {

        public enum LoggerState
        {
            IDLE,
            WAITING,
            RUNNING,
            DONE
        }
        List<cCANData> LogItems;
        List<float[]> buffers;
        cCANData Trigger;
        ushort trigInitialState;
        ushort trigLastState;
        ushort trigCurrentState;
        int maxValues;
        float freq;
        int index;
        public cLogger.LoggerState LogState;

        public List<Transition> Transitions;

        public cLogger(int max, float samplefreq)
        {
            maxValues = max;
            freq = samplefreq;
            index = 0;
            LogState = LoggerState.IDLE;
            buffers = new List<float[]>();
            LogItems = new List<cCANData>();
            Transitions = new List<Transition>();
        }

        /// <summary>
        /// InitLog appends buffers, so freeBuffers must empty the list before a new run for buffer
        /// i to match LogItems[i]; the trigger must be set before this call.
        /// </summary>
        public void InitLog()
        {
            for (int i = 0; i < LogItems.Count(); i++)
            {
                buffers.Add(new float[maxValues]);
            }
            trigInitialState = (ushort)Trigger.ValeurBrute;
            trigLastState = trigInitialState;
            index = 0;

            LogState = LoggerState.WAITING;
        }        

        public void AddLogItem(cCANData c)
        {
            LogItems.Add(c);
        }
        public void SetTrigger(cCANData c)
        {
            Trigger = c;
        }

        public void freeBuffers()
        {
            buffers.Clear();
            Transitions.Clear();
        }
        /// <summary>
        /// Va logger une nouvelle valeur si le state est RUNNING
        /// </summary>
        public void Log()
        {
            if(LogState == LoggerState.WAITING)
            {
                // The sample where the trigger first changes is recorded too, since RUNNING is
                // tested right after.
                if((ushort)Trigger.ValeurBrute != trigInitialState)
                {
                    LogState = LoggerState.RUNNING;
                }
            }

            if (LogState == LoggerState.RUNNING)
            {
                trigCurrentState = (ushort)Trigger.ValeurBrute;
                for(int i=0;i<LogItems.Count();i++)
                {
                    buffers[i][index] = LogItems[i].Valeur;
                }
                // The return to the initial value is stored as the last sample but not added as a
                // Transition.
                if (trigCurrentState == trigInitialState)
                {
                    LogState = LoggerState.DONE;
                }
                else if(trigCurrentState != trigLastState)
                {
                    // Time of the change is index / freq: sample 400 at frequency 200 gives 2.
                    Transitions.Add(new Transition(trigLastState, trigCurrentState, index/freq));
                    trigLastState = trigCurrentState;
                }
                // index counts stored samples, so nbPoints reports how many entries of each buffer
                // are valid.
                index++;
                if(index >= maxValues)
                {
                    LogState = LoggerState.DONE;
                }
            }
        }

        public int nbItems()
        {
            return LogItems.Count();
        }

        public int nbPoints()
        {
            return index;
        }
        public float GetPoint(int serie, int index)
        {
            return buffers[serie][index];
        }
        public float GetPoint(string SeriesName, int index)
        {
            // First throws InvalidOperationException when no item has that name.
            cCANData s = LogItems.First(a => (string)a.Nom == SeriesName);
            return buffers[LogItems.IndexOf(s)][index];
        }

        public string GetName(int serie)
        {
            return LogItems[serie].Nom.ToString();
        }
        public float GetFrequency()
        {
            return freq;
        }
    }

    public class Transition
    {
        public ushort from_val; 
        public ushort act_val; 
        public float index;

        public Transition(ushort old_value, ushort new_value, float index)
        {
            from_val = old_value; 
            act_val = new_value; 
            this.index = index; 
        }
    }
}
