/*
 * Builds the JSON object that describes the system behind an equipment proxy. GetJsonFor picks the
 * system's kind by testing its interfaces in turn. For an energy meter, when values are asked, it
 * adds each available measure through AddValue. A three-phase meter also gets one nested object
 * per phase, built by AddPhase. Measures or phases the system does not provide are left out, not
 * written as empty keys.
 */
using ZalmeMex.Abstractions;
using ZalmeMex.Entry;

namespace ZalmeMex.Features.Json
{
    /// <summary>
    /// The JSON of the system an equipment proxy shows through the generic system abstractions (the site API's
    /// system.json and the "isystem" of equipments.json): its kind and, when asked, its measures.
    /// </summary>
    public static class SystemJsonGenerator
    {
        /// <summary>
        /// {"type": the kind of system ("energy_meter", "dc_system", or "system"), then, with values, each measure
        /// the system gives (null when not a number)}.
        /// </summary>
        public static JsonSimple GetJsonFor(ISysProxy sysProxy, bool withValues)
        {
            var json = new JsonSimple();
            ISystem system = sysProxy.SystemInterface;
            // The energy meter test comes first, so a system that is both an energy meter and a DC
            // system is reported as energy_meter.
            var energyMeter = system as IEnergyMeter;
            if (energyMeter != null)
            {
                json.Add("type", "energy_meter");
                // Without values the object holds only the type key.
                if (withValues)
                {
                    AddValue(json, "current", energyMeter.EntCurrent);
                    AddValue(json, "voltage", energyMeter.EntVoltage);
                    AddValue(json, "power", energyMeter.EntPower);
                    AddValue(json, "reactivePower", energyMeter.EntReactivePower);
                    AddValue(json, "apparentPower", energyMeter.EntApparentPower);
                    AddValue(json, "frequency", energyMeter.EntFrequency);
                    AddValue(json, "cosPhi", energyMeter.EntCosPhi);
                    AddValue(json, "netEnergy", energyMeter.EntNetEnergy);
                    AddValue(json, "importEnergy", energyMeter.EntImportEnergy);
                    AddValue(json, "exportEnergy", energyMeter.EntExportEnergy);
                    AddValue(json, "netApparentEnergy", energyMeter.EntNetApparentEnergy);
                    AddValue(json, "importApparentEnergy", energyMeter.EntImportApparentEnergy);
                    AddValue(json, "exportApparentEnergy", energyMeter.EntExportApparentEnergy);
                    AddValue(json, "netReactiveEnergy", energyMeter.EntNetReactiveEnergy);
                    AddValue(json, "importReactiveEnergy", energyMeter.EntImportReactiveEnergy);
                    AddValue(json, "exportReactiveEnergy", energyMeter.EntExportReactiveEnergy);
                    // Only three-phase meters add the neutral current, the line-to-line voltage
                    // and the three phase objects; a single-phase meter stops at the common
                    // measures above.
                    var threePhase = energyMeter as IEnergyMeterThreePhase;
                    if (threePhase != null)
                    {
                        AddValue(json, "currentN", threePhase.EntCurrentN);
                        AddValue(json, "voltageLL", threePhase.EntVoltageLL);
                        AddPhase(json, "phaseA", threePhase.AcPhaseA);
                        AddPhase(json, "phaseB", threePhase.AcPhaseB);
                        AddPhase(json, "phaseC", threePhase.AcPhaseC);
                    }
                }
            }
            else if (system is IDcSystem)
            {
                // A DC system gets its type only; no measures are added even when values are
                // asked.
                json.Add("type", "dc_system");
            }
            else
            {
                // Any other system is written as plain system, with no measures.
                json.Add("type", "system");
            }
            return json;
        }

        private static void AddPhase(JsonSimple json, string key, AcPhase phase)
        {
            // A phase the meter does not expose leaves its key out of the object rather than
            // adding an empty one.
            if (phase == null) return;
            var jsonPhase = new JsonSimple();
            AddValue(jsonPhase, "current", phase.EntCurrent);
            AddValue(jsonPhase, "voltageLN", phase.EntVoltageLN);
            AddValue(jsonPhase, "voltageLL", phase.EntVoltageLL);
            AddValue(jsonPhase, "power", phase.EntPower);
            AddValue(jsonPhase, "reactivePower", phase.EntReactivePower);
            AddValue(jsonPhase, "apparentPower", phase.EntApparentPower);
            AddValue(jsonPhase, "frequency", phase.EntFrequency);
            json.Add(key, jsonPhase);
        }

        /// <summary>
        /// Adds the measure's value, when the system has that measure.
        /// </summary>
        private static void AddValue(JsonSimple json, string key, IEntryFloat entry)
        {
            // A null entry means the system lacks that measure, so its key is omitted; readers of
            // the JSON must treat a missing key as not measured.
            if (entry == null) return;
            json.Add(key, entry.Value);
        }
    }
}
