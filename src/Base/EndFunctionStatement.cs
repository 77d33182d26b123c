using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// The end of a function's body: returns no value.
    /// </summary>
    public class EndFunctionStatement : Statement
    {
        public EndFunctionStatement() : base(null)
        {
        }

        protected override object execInternal(Machine m)
        {
            return new CompilerUtils.FlowChange(new List<object>());
        }
    }
}
