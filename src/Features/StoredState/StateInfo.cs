/*
 * Holds a stored text value and its timestamp; a new instance starts with the value "*".
 */
using System;
namespace ZalmeMex.Features.StoredState
{
    public class StateInfo
    {
        public string Value;
        public DateTime TimeStamp;

        public StateInfo()
        {
            Value = "*";
        }
        
    }
}
