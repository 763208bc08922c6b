/*
 * Groups a nominal, minimum and maximum configuration for both the converter output bus and the
 * converters, so one object carries an operating point together with its two limit sets. The
 * static property builds the 48-to-24 set from the matching static members of the two config
 * types.
 */
namespace ZalmeMex.Models
{
    public class DcConverterSystemModel
    {
        public ConfigConverterOutputBus OutputBus;
        public ConfigConverterOutputBus OutputBusMax;
        public ConfigConverterOutputBus OutputBusMin;

        public ConfigConverters Converters;
        public ConfigConverters ConvertersMax;
        public ConfigConverters ConvertersMin;

        /// <summary>
        /// The parameters come in min-then-max order, unlike the field declarations, so positional
        /// arguments must follow that order.
        /// </summary>
        public DcConverterSystemModel(ConfigConverterOutputBus outputBus, ConfigConverterOutputBus outputBusMin, ConfigConverterOutputBus outputBusMax, ConfigConverters converters, ConfigConverters convertersMin, ConfigConverters convertersMax)
        {
            OutputBus = outputBus;
            OutputBusMin = outputBusMin;
            OutputBusMax = outputBusMax;
            Converters = converters;
            ConvertersMin = convertersMin;
            ConvertersMax = convertersMax;
        }

        public static DcConverterSystemModel DcConverterSystem48To24
        {
            get { return new DcConverterSystemModel(ConfigConverterOutputBus.Standard24VOutput, ConfigConverterOutputBus.Standard24VOutputMin, ConfigConverterOutputBus.Standard24VOutputMax, ConfigConverters.Converter48To24Config, ConfigConverters.Converter48To24ConfigMin, ConfigConverters.Converter48To24ConfigMax); }
        }
    }
}
