/*
 * Exposes one digital input as a data element showing its state, with two settings: the normal
 * state and the linked remote site id. It raises an alarm when the input leaves its configured
 * normal state.
 */
using System.Runtime.CompilerServices;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables;
using ZalmeMex.Strings;
using ZalmeMex.Collections;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquLinkables.Ixdefen
{
	public class LinkableDigitalInputForRpfs : LinkableCollectionWithDifferentStartId
	{
		public uint Id;

        public IEntryBool DiPointer;
        /// <summary>
        /// If set to true the normal state will be closed and configura to false for the opposite
        /// </summary>
        public EntBoolCf NormallyClosed;

        public EntUintCfWithTrigger RemoteSiteId;

        /// <summary>
        /// Its creator sets Id, DiPointer, NormallyClosed and RemoteSiteId before the collection is initialised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableDigitalInputForRpfs(IStrPtr group, IStrPtr subgroup)
            : base(group, subgroup)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InAlarm()
        {
            // Alarm when the input equals the setting. With NormallyClosed true, an input reading
            // true (shown as Open) alarms; with it false, an input reading false (Closed) alarms.
            return DiPointer.Value == NormallyClosed.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            // The state element is named with Id and reads through the two delegates below, so it
            // follows DiPointer live; recording stays off by default.
            new ElementData(this, 0, StrPtrWithParams.New(CStr.Sensact.DigitalInputXState, Id), SomeEnum.Unit.NoneNumber, StateAsText, StateAsObject, RecordMode.DisabledByDefault, "The state of the digital input");
            // The help text inserts Id through string.Format; the two config elements take indices
            // 0 and 1.
            new ElementConfig(this, 0, StrPtrWithParams.New(CStr.Sensact.DigitalInputXNormallyClosed, Id), SomeEnum.Unit.None, NormallyClosed, string.Format(CStr.Sensact.DigitalInputXNormalStateHelp.Str, Id));
            new ElementConfig(this, 1, StrPtrWithParams.New(CStr.Sensact.LinkedRemoteSiteId, Id), SomeEnum.Unit.None, RemoteSiteId, "");
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        private string StateAsText()
        {
            return DiPointer.Value == false ? "Closed" : "Open";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object StateAsObject()
        {
            // Numeric form of the same state: 0 for Closed, 1 for Open, returned boxed.
            return DiPointer.Value == false ? 0 : 1;
        }
	}
}
