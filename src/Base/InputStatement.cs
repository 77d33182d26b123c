/*
 * Removes and returns the first value of the level's input list. Values are consumed in order, and
 * each is read only once.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Takes the level's next input value.
    /// </summary>
    public class InputStatement : NonFlowStatement
    {
        public InputStatement(List<Statement> s) : base(s)
        {
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            r.Add(0);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            List<object> input = m.m_level.m_input;
            // Reading with no values left fails with MACHINE_INDEX_FAILURE, and nothing is
            // removed.
            if (input.Count == 0)
            {
                throw new MachineException("No input left", m, GameException.GAME_EXCEPTION_TYPE.MACHINE_INDEX_FAILURE);
            }
            object value = input[0];
            input.RemoveAt(0);
            return value;
        }
    }
}
