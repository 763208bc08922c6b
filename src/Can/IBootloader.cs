using ZalmeMex.Elements;

namespace ZalmeMex.Can
{
    /// <summary>
    /// Firmware download to the nodes of a logical CAN channel.
    /// </summary>
    public interface IBootloader
    {
        SomeEnum.SetValueCode StartBootloadFromString(string commandString);

        void CancelBootloading();
    }
}
