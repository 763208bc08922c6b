/*
 * Describes one output relay: its id, whether its normal state is energized, and a boolean
 * expression. AddTableEntriesTo registers two ElementConfig entries on the equipment, at startConf
 * and startConf + 1. Each entry has a getter and a setter closure over this relay's fields, so
 * edits made through the table change this object directly.
 */
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.ExpressionEvaluation;

namespace ZalmeMex.LinkableObject
{
    public class OutputRelay
    {
        public uint Id;
        public bool EnergizedByDefault;
        public ExpressionEval ExpressionEnabled;

        public OutputRelay(uint id)
        {
            // A new relay is energized by default and has the expression "False".
            EnergizedByDefault = true;
            ExpressionEnabled = new ExpressionEval("False");
            Id = id;
        }

        public void AddTableEntriesTo(Equipment equ, uint startConf, string group)
        {
            // Values starting with "0b" are refused with CommandCanceled; others go to
            // PrepareExpressionEval, which gets the field by ref and may replace the
            // ExpressionEval. The last argument is fixed from the expression at registration time.
            new ElementConfig(equ,
                startConf + 0,
                string.Format("Output Relay {0} Boolan Condition", Id),
                group,
                "",
                SomeEnum.Unit.None,
                () => ExpressionEnabled.Expression,
                value => value.StartsWith("0b")
                             ? SomeEnum.SetValueCode.CommandCanceled
                             : equ.PrepareExpressionEval(ref ExpressionEnabled, (value)),
                string.Format("Relay {0} Boolean Condition", Id),
                "(" + ExpressionEnabled.Expression + ")");

            var ot = new ElementConfig(equ,
                startConf + 1,
                string.Format("Output Relay {0} Normal State", Id),
                group,
                "",
                SomeEnum.Unit.None,
                () => !EnergizedByDefault ? "De-energized" : "Energized",
                value =>
                {
                    // ToLower makes both states case-insensitive, e.g. "ENERGIZED" is accepted;
                    // any other text gives BadArgument and leaves the state as it was.
                    if (value.ToLower() == "energized")
                    {
                        EnergizedByDefault = true;
                        return SomeEnum.SetValueCode.Ok;
                    }
                    if (value.ToLower() == "de-energized")
                    {
                        EnergizedByDefault = false;
                        return SomeEnum.SetValueCode.Ok;
                    }

                    return SomeEnum.SetValueCode.BadArgument;
                },
                string.Format("Relay {0} Normal State", Id),
                "(Energized / De-energized)");
            // The two offered choices match the strings the setter accepts and the getter returns.
            ot.MyECType = SomeEnum.ECType.Custom;
            ot.MyGetArrayOfAvailableArguments = () => new[] { "Energized", "De-energized" };
        }
    }
}
