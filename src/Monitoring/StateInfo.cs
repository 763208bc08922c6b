namespace ZalmeMex.Monitoring;
using System;
using System.Runtime.CompilerServices;

public class StateInfo
{
    /// <summary>
    /// Initializes a new instance of the <see cref="StateInfo"/> class.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public StateInfo()
    {
        // "*" marks a state that has not been set yet. TimeStamp stays at its default.
        Value = "*";
    }
    public string Value;
    public DateTime TimeStamp;
}
