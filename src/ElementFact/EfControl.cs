/*
 * Builds the ElementControl for pulse counter number X. The control displays the count read from
 * one entry and writes a parsed value to a separate counter-setting entry.
 */
namespace ZalmeMex.ElementFact
{
    using ZalmeMex.CanOpen;
    using ZalmeMex.Elements;
    using ZalmeMex.Monitoring;
    using ZalmeMex.Features.Strings;
    using ZalmeMex.Strings;

    internal static class EfControl
    {
        #region public static ElementControl

        public static ElementControl SetPulseCounterX(uint id, uint number, OdEntUInt odSetCounter, OdEntUInt odDigCounter)
        {
            ElementControl data = new(
                id,
                StrPtrWithParams.New(CStr.Sensact.SetPulseCounterX, number),
                CStr.Sensact.PulseCounter,
                null,
                value =>
                {
                    uint newValue = 0;
                    try
                    {
                        // Only a parse into the range 0 to uint.MaxValue leads to a write. A
                        // failed parse, or any exception from parsing or writing, yields
                        // BadArgument rather than propagating to the caller.
                        if (SomeFunctions.TryParseAndWriteUInt(value, ref newValue, 0, uint.MaxValue))
                        {
                            odSetCounter.Write(newValue);
                            return SomeEnum.SetValueCode.CommandExecuted;
                        }

                        return SomeEnum.SetValueCode.BadArgument;
                    }
                    catch
                    {
                    }

                    return SomeEnum.SetValueCode.BadArgument;
                },
                "Set Counter " + number + " Value",
                true,
                () => odDigCounter.Value.ToString(CompasStaticVars.TheCultureInfo));

            return data;
        }
        #endregion
    }
}
