namespace ZalmeMex.Models
{
    /// <summary>
    /// Kind of rectifier a catalogue entry stands for: the standard CAN rectifiers, and the
    /// 1500 W and 1800 W rectifiers (Models/PellaNors.cs). Only the values its callers name.
    /// </summary>
    public enum RectifierType
    {
        Std,
        S1500,
        S1800
    }
}
