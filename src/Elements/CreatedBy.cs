using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Strings;
using ConvEntString;
using ConvertEntU32K;
using global::Compas.PublicLibs.Main;
using ZalmeMex.Collections;
using ZalmeMex.Entry;
using ZalmeMex.Monitoring;
using ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Constants;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Log;
using Element = ZalmeMex.Elements.Element;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// Records the origin of an element, whether standard code, a script engine or the MQTT API.
	/// </summary>
	public enum CreatedBy
	{
		Std,
		Python,
		Lua,
		MqttApi
	}
}
