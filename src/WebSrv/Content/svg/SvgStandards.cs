/*
 * Chooses the SvgDiv diagram for an equipment item, or returns null when none applies. A DcSystem
 * with either proxy gets the DC system drawing. A Site gets the floor plan, but only in PC
 * emulator mode with the Drawing license option. Both builders bind the same eleven text areas to
 * data paths under an absolute path, and they add the same battery-direction script.
 */
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Platform;

namespace ZalmeMex.WebSrv.Content.svg
{
    #region Public Classes

    public static class SvgStandards
    {
        #region Public Methods

        public static SvgDiv GetSvgForEqu(Equipment equ)
        {
            if (equ == null)
            {
                return null;
            }
            // A DcSystem with neither proxy falls through to the Site check below.
            if (equ is DcSystem)
            {
                if ((equ as DcSystem).ProxyDCSystemCar != null)
                {
                    return GetSvgDcSystemCar(equ as DcSystem, equ.GetRelShortName());
                }
                if ((equ as DcSystem).ProxyDCSystemCor != null)
                {
                    // The Cor proxy case uses the same builder as the Car case.
                    return GetSvgDcSystemCar(equ as DcSystem, equ.GetRelShortName());
                }
            }
            // The mode and license are tested before the type, and all three conditions must hold.
            if (CompasStaticVars.CompasMode == CompasMode.PcEmulator && equ.CompasMonitoringGlobals.MyLicense.HasOption(Registration.LicInfo.Drawing) && equ is Site)
            {
                // The data comes from the globals' Site, not from equ itself, and the relative
                // short name of equ becomes the div name.
                return GetSvgMap(equ.CompasMonitoringGlobals,equ.GetRelShortName());
            }
            return null;
        }

        public static SvgDiv GetSvgDcSystemCar(DcSystem dcSystem, string divName)
        {
            // This name is looked up under svg/ among the embedded resources first, then as a file
            // path.
            SvgDiv svgDiv = new SvgDiv(divName, "dc_syst_tri_V01.svg");
            
            // For example, a prefix of "/s/dc1" binds BusVoltage to "/s/dc1/data/11".
            string prefix = dcSystem.GetAbolutePath();

            // Each Id must match an element id in the drawing. In the format, {0} is replaced by
            // the value, so "{0} V" with a value of 53.5 shows "53.5 V".
            svgDiv.ListArea.Add(new SvgTextArea("BusVoltage", prefix + "/data/11", "{0} V"));
            svgDiv.ListArea.Add(new SvgTextArea("OutputPower", prefix + "/data/21", "{0} W"));
            svgDiv.ListArea.Add(new SvgTextArea("OutputCurrent", prefix + "/data/22", "{0} A"));

            svgDiv.ListArea.Add(new SvgTextArea("AC1", prefix + "/data/41", "{0} V"));
            svgDiv.ListArea.Add(new SvgTextArea("AC2", prefix + "/data/42", "{0} V"));
            svgDiv.ListArea.Add(new SvgTextArea("AC3", prefix + "/data/43", "{0} V"));

            svgDiv.ListArea.Add(new SvgTextArea("LoadPower", prefix + "/data/51", "{0} W"));
            svgDiv.ListArea.Add(new SvgTextArea("LoadCurrent", prefix + "/data/52", "{0} A"));

            svgDiv.ListArea.Add(new SvgTextArea("BatteryInputCurrent", prefix + "/data/61", "{0} A"));
            svgDiv.ListArea.Add(new SvgTextArea("BatteryInputPower", prefix + "/data/62", "{0} W"));
            svgDiv.ListArea.Add(new SvgTextArea("BatteryTemperature", prefix + "/data/71", "{0} °C"));

            // v<![div]>BatteryInputCurrent becomes the variable that GetStringDecodeVar declares.
            // A positive current shows BattDown and hides BattUp. Zero, a negative value or a
            // non-numeric value (NaN) takes the else branch.
            svgDiv.Script = @"var <![div]>numBatteryInputCurrent  = Number(v<![div]>BatteryInputCurrent);
                          if(<![div]>numBatteryInputCurrent > 0)
                          {
                            jQuery('#BattDown').css('opacity', '1');
                            jQuery('#BattUp').css('opacity', '0');
                          }
                          else
                          {
                                jQuery('#BattDown').css('opacity', '0');
                                jQuery('#BattUp').css('opacity', '1');
                          }";

            return svgDiv;
        }

        public static SvgDiv GetSvgMap(CompasGlobals cg, string divName)
        {
            SvgDiv svgDiv = new SvgDiv(divName, "floor_plan.svg");

            // The same data paths as the DC system drawing are used here, but they sit under the
            // site's absolute path.
            string prefix = cg.Site.GetAbolutePath();

            svgDiv.ListArea.Add(new SvgTextArea("BusVoltage", prefix + "/data/11", "{0} V"));
            svgDiv.ListArea.Add(new SvgTextArea("OutputPower", prefix + "/data/21", "{0} W"));
            svgDiv.ListArea.Add(new SvgTextArea("OutputCurrent", prefix + "/data/22", "{0} A"));

            svgDiv.ListArea.Add(new SvgTextArea("AC1", prefix + "/data/41", "{0} V"));
            svgDiv.ListArea.Add(new SvgTextArea("AC2", prefix + "/data/42", "{0} V"));
            svgDiv.ListArea.Add(new SvgTextArea("AC3", prefix + "/data/43", "{0} V"));

            svgDiv.ListArea.Add(new SvgTextArea("LoadPower", prefix + "/data/51", "{0} W"));
            svgDiv.ListArea.Add(new SvgTextArea("LoadCurrent", prefix + "/data/52", "{0} A"));

            svgDiv.ListArea.Add(new SvgTextArea("BatteryInputCurrent", prefix + "/data/61", "{0} A"));
            svgDiv.ListArea.Add(new SvgTextArea("BatteryInputPower", prefix + "/data/62", "{0} W"));
            svgDiv.ListArea.Add(new SvgTextArea("BatteryTemperature", prefix + "/data/71", "{0} °C"));

            // If floor_plan.svg has no BattDown or BattUp ids, the jQuery selections are empty and
            // the opacity calls change nothing.
            svgDiv.Script = @"var <![div]>numBatteryInputCurrent  = Number(v<![div]>BatteryInputCurrent);
                          if(<![div]>numBatteryInputCurrent > 0)
                          {
                            jQuery('#BattDown').css('opacity', '1');
                            jQuery('#BattUp').css('opacity', '0');
                          }
                          else
                          {
                                jQuery('#BattDown').css('opacity', '0');
                                jQuery('#BattUp').css('opacity', '1');
                          }";

            return svgDiv;
        }

        #endregion Public Methods
    }

    #endregion Public Classes
}
