using System;
using ZalmeMex.Entry;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Collections;
using ZalmeMex.Constants;
using ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Features.Strings;
using ZalmeMex.Time;
using ConvEntString;
using global::Compas.PublicLibs.Main;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// A single timestamped float sample.
	/// </summary>
	public struct DateVal
	{
		public DateTime Time;

		public float Value;
	}
}
