using System;
using System.Text;

namespace ZalmeMex.Can
{
    /// <summary>
    /// HTML views of a logical CAN channel.
    /// </summary>
    public interface ICANHtml
    {
        void AppendOdInfo(uint id, StringBuilder str);

        StringBuilder GetHTMLBootloaderInfo(Boolean javascript);
    }
}
