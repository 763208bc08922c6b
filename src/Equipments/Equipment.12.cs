using System.Web;
using System.Xml.Serialization;
using System.Web.Services;
using System.Windows.Forms;

using ZalmeMex.Commands;
using ZalmeMex.Configuration;
using ZalmeMex.Elements;
using ZalmeMex.ElementsServices;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;
using ZalmeMex.Monitoring.Alarms;
using ZalmeMex.Monitoring.History;
using ZalmeMex.Profiles;
using ZalmeMex.Protocol.Protocol;
using ZalmeMex.Protocol.Protocol.Message;
using ZalmeMex.Protocol.Protocol.Message.Notification;
using ZalmeMex.Protocol.Protocol.Message.Policy;
using ZalmeMex.Protocol.Protocol.Message.Request;
using ZalmeMex.Protocol.Protocol.Message.Response;
using ZalmeMex.Resources;
using ZalmeMex.PostApplicationEvent;
using ZalmeMex.Storage;
using ZalmeMex.StorageEFServices;
using ZalmeMex.Utils;
using ZalmeMex.PostApplicationEvent.EventDef;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.ProtocolRPCCompasServiceLib;
using ZalmeMex.Security.Authentication.BLLSecurity;
using ZalmeMex.Statistics;
using ZalmeMex.CanOpen;
using ZalmeMex.ModbusTCP.ModbusServer;
using ZalmeMex.CAN.NetComInterface;
using ZalmeMex.CAN.NetAPI;
using ZalmeMex.ExpressionEvaluation.AMath;



namespace ZalmeMex.Equipments
{
    public abstract partial class Equipment: IDevice
    {
    }

}
