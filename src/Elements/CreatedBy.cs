/*
 * Where an element was created from: standard code, a Python or Lua script, or the MQTT API. Std
 * is zero, so it is the default value.
 */
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Strings;
using ZalmeMex.Collections;
using ZalmeMex.Entry;
using ZalmeMex.Monitoring;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Log;

namespace ZalmeMex.Elements
{
	public enum CreatedBy
	{
		Std,
		Python,
		Lua,
		MqttApi
	}
}
