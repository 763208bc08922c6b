/*
 * Timestamped float sample: a mutable value type that pairs a DateTime with a single float value.
 */
using System;
using ZalmeMex.Entry;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Collections;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Elements
{
	public struct DateVal
	{
		public DateTime Time;

		public float Value;
	}
}
