/*
 * Groups an output bus configuration and a converter configuration, each in nominal, minimum and
 * maximum forms, into one system description, with a ready-made 48 V to 24 V preset.
 */
namespace ZalmeMex.Models
{
    public class DCConverterSystemModel
    {
        public ConfigConverterOutputBus OutputBus;
        public ConfigConverterOutputBus OutputBusMax;
        public ConfigConverterOutputBus OutputBusMin;
        public ConfigConverters Converters;
        public ConfigConverters ConvertersMax;
        public ConfigConverters ConvertersMin;

        /// <summary>
        /// Parameters come in nominal, min, max order, while the fields are declared max before
        /// min, so callers must pass min before max.
        /// </summary>
        public DCConverterSystemModel(ConfigConverterOutputBus outputBus, ConfigConverterOutputBus outputBusMin, ConfigConverterOutputBus outputBusMax, ConfigConverters converters, ConfigConverters convertersMin, ConfigConverters convertersMax)
        {
            OutputBus = outputBus;
            OutputBusMin = outputBusMin;
            OutputBusMax = outputBusMax;
            Converters = converters;
            ConvertersMin = convertersMin;
            ConvertersMax = convertersMax;
        }

        /// <summary>
        /// Each access builds a new model from the standard 24 V output settings and the 48-to-24
        /// converter settings.
        /// </summary>
        public static DCConverterSystemModel DCConverterSystem48To24
        {
            get
            {
                return new DCConverterSystemModel(ConfigConverterOutputBus.Standard24VOutput, ConfigConverterOutputBus.Standard24VOutputMin,  ConfigConverterOutputBus.Standard24VOutputMax, ConfigConverters.Converter48to24Config, ConfigConverters.Converter48to24ConfigMin, ConfigConverters.Converter48to24ConfigMax);
            }
        }
    }
}
