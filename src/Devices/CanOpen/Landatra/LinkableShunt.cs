/*
 * Presents one shunt current measurement. A data element converts the raw shunt reading to amperes
 * using the rating at 60 mV, and a config element lets that rating be read and written. Both
 * elements use _shuntRatingAt60Mv, so a new rating changes the next current that is displayed or
 * recorded.
 */
using System.Globalization;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Strings;
using ZalmeMex.Elements;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public class LinkableShunt : LinkableCollectionWithDifferentStartId
    {
        private readonly uint _id;
        private readonly Entry.IEntryFloat _shuntPointer;
        private float _shuntRatingAt60Mv;

        public float ShuntRatingAt60Mv
        {
            get { return _shuntRatingAt60Mv; }
        }

        protected override void InitWithoutIdShifts()
        {
            // Current is reading × rating / 60. Example: a reading of 30 on a 500 A shunt gives 30
            // × 500 / 60 = 250, shown as "250.00". Recording is enabled by default.
            new ElementData(this,
                            0,
                            StrPtrWithParams.New(CStrSensAct.CurrentSensorX, _id),
                            CStrSensAct.CurrentSensors,
                            Subgroup,
                            Unit.Ampere,
                            () => (_shuntPointer.Value * _shuntRatingAt60Mv / 60.0f).ToString("F2"),
                            () => (_shuntPointer.Value * _shuntRatingAt60Mv / 60.0f),
                            RecordMode.EnabledByDefault,
                            string.Format(CultureInfo.InvariantCulture, "Shunt Measurement {0}", _id));

            // The rating is parsed within 0 to 100000; text that fails the parse or the range
            // returns BadArgument.
            new ElementConfig(this,
                              0,
                              StrPtrWithParams.New(CStrDcSys.ShuntXRatingAt60Mv, _id),
                              CStrSensAct.CurrentSensors,
                              Subgroup,
                              Unit.Ampere,
                              () => _shuntRatingAt60Mv.ToString(StringMgr.TheNumberFormat),
                              value => (SomeFunctions.TryParseAndWriteFloat(value,
                                                                            ref _shuntRatingAt60Mv,
                                                                            0,
                                                                            100000.0f)) ?
                                           SomeEnum.SetValueCode.Ok :
                                           SomeEnum.SetValueCode.BadArgument,
                              string.Format(CultureInfo.InvariantCulture, "The rating of the shunt {0} at 60mV.", _id),
                              string.Empty);
        }
    }
}
