namespace ZalmeMex.PLC
{
    /// <summary>
    /// A variable of the PLC table (CompasGlobals.TablePlcVariable) that user expressions read as
    /// "@(plcvariableN)", N being its key.
    /// </summary>
    public class PlcVariable
    {
        public string Key;
        public object Obj;

        public PlcVariable(string key, object obj)
        {
            Key = key;
            Obj = obj;
        }
    }
}
