using System.Web;
using System.Xml.Serialization;
using System.Web.Services;
using System.Windows.Forms;

using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.CanOpen;



namespace ZalmeMex.Equipments
{
    public abstract partial class Equipment: IDevice
    {
    }

}
