/*
 * Wraps one boolean input as a monitored digital input: AddTableEntriesTo registers an alarm that
 * compares the live input with NormallyClosed, and two config elements that change the name and
 * that setting at run time, both of which feed into the alarm.
 */
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Monitoring;

namespace ZalmeMex.LinkableObject
{
	public class DigitalInput
	{
		public uint Id;
		public IEntryBool DiPointer;
		public bool NormallyClosed;
		public string Name;

		public DigitalInput(uint id, IEntryBool dIp) {
			// With this default a new input raises its alarm when it reads true, until configured
			// otherwise.
			NormallyClosed = true;
			Id = id;
			DiPointer = dIp;
			Name = "General Input " + Id;
		}

		public void AddTableEntriesTo(LinkableElements linkableElements, uint startAl, uint startConf, string group) {
			// The alarm is active when the input equals NormallyClosed; the lambda reads both
			// fields on each evaluation, so a config change takes effect without registering
			// again.
			var alarm = new ElementAlarm(linkableElements, startAl, Name, group, SomeEnum.SeverityType.Warning, 0,
				() => DiPointer.Value == NormallyClosed,
				"Alarm related to digital input " + Id);
			new ElementConfig(linkableElements, startConf, string.Format("Digital Input {0} Name", Id), group, "",
				SomeEnum.Unit.None,
				() => Name,
				value => {
					Name = value;
					// Keeps the alarm's displayed name in step with the renamed input.
					alarm.Name = Name;
					return SomeEnum.SetValueCode.Ok;
				},
				"The name of the digital input " + Id,
				Name);
			new ElementConfig(linkableElements, startConf + 1, string.Format("Digital Input {0} Normally Closed", Id), group, "", SomeEnum.Unit.None,
				() => NormallyClosed.ToString(CompasStaticVars.TheCultureInfo),
				value => {
					bool aBool = false;
					// On a parse failure NormallyClosed keeps its old value and InvalidData is
					// returned.
					if (SomeFunctions.TryParseAndWriteBoolean(value, ref aBool)) {
						NormallyClosed = aBool;
						return SomeEnum.SetValueCode.Ok;
					}
					return SomeEnum.SetValueCode.InvalidData;
				},
				SomeEnum.ECType.Boolean,
				"True/False value defining if the digital input " + Id + " is normally closed. If this digital input is not in this default state, the related alarm is set.",
				SomeFunctions.TrueFalseRange(NormallyClosed));
		}
	}
}
