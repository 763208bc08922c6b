#pragma warning disable 109

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    using ZalmeMex;
    using ZalmeMex.CStr;
    using ZalmeMex.Devices.CanOpen;
    using ZalmeMex.Elements;
    using ZalmeMex.Entry;
    using ZalmeMex.EquipmentProxy;
    using ZalmeMex.Equipments;
    using ZalmeMex.Features.Strings;
    using ZalmeMex.Models;
    using System;
    using System.Globalization;
    using SetValueCode = ZalmeMex.Elements.SomeEnum.SetValueCode;
    using SeverityType = ZalmeMex.Elements.SomeEnum.SeverityType;
    using EventType = ZalmeMex.Elements.SomeEnum.EventType;
    using BatteryTestType = ZalmeMex.Elements.SomeEnum.BatteryTestType;
    using BatteryTestState = ZalmeMex.Elements.SomeEnum.BatteryTestState;


    // Classe dérivée de ProxyDcSystem - Spécifique au matériel Car
    //////////////////////////////////////////////////////////////
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        /// <summary>
        /// Hystérésis de la température ambiante
        /// </summary>
        private SetValueCode SetTemperatureAmbientConfHysteresis(string value) // RW
        {
            // Only this setter returns TrySet's result; the value must parse and lie in 0..10.
            return TrySet(value.TryParseAndWriteFloat(ref this._temperatureAmbientConfHysteresis, 0, 10));
        }

        private String GetMaxHumidity() // RO
        {
            return _maxHumidity.ToString("F2", ZalmeMex.Features.Strings.StringMgr.TheNumberFormat);
        }

        private SetValueCode SetMaxHumidity(string value) // RW
        {
            // The parse result is ignored, so this always returns Ok, even when the value is
            // rejected and _maxHumidity keeps its previous value.
            value.TryParseAndWriteFloat(ref this._maxHumidity, 0, 100);
            return SetValueCode.Ok;
        }

        private String GetMinHumidity() // RO
        {
            return _minHumidity.ToString("F2", ZalmeMex.Features.Strings.StringMgr.TheNumberFormat);
        }

        private SetValueCode SetMinHumidity(string value) // RW
        {
             // As with SetMaxHumidity, Ok is returned whether or not the value was accepted in
             // 0..100.
             value.TryParseAndWriteFloat(ref this._minHumidity, 0, 100);
            return SetValueCode.Ok;
        }

        private String GetTableEventMaxLengthByRectifier() // RO
        {
            return MyDcSystem.TableEventMaxLengthByRectifier.ToString((ZalmeMex.Features.Strings.StringMgr.TheCultureInfo));
        }

        private SetValueCode SetTableEventMaxLengthByRectifier(string value) // RW
        {
            // The allowed range is 10..1000. CleanRectifierEvents runs even if parsing failed, so
            // existing event tables are trimmed to the current length.
            value.TryParseAndWriteUInt(ref MyDcSystem.TableEventMaxLengthByRectifier, 10, 1000);
            MyDcSystem.CleanRectifierEvents();
            return SetValueCode.Ok;
        }

        private SetValueCode SetBackToFloat(string a) // SW
        {
            // L'application ne tourne pas correctement, on annule la commande
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }

            // Logique de déclanchement ...
            // Ajout du ToFloat
            CmdBackToFloat();

            return SetValueCode.CommandExecuted;
        }

        private static String GetStringName1()
        {
            return "String 1";
        }

        private static String GetStringName2()
        {
            return "String 1";
        }

        /// <summary>
        /// Démarrage d'une charge Boost
        /// </summary>
        private SetValueCode SetStartBoost(string a) // SW
        {
            // L'application ne tourne pas correctement, on annule la commande
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }

            // Logique de déclanchement ...
            CmdStartBoost();
            return SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// L'utilisateur appuie sur le bouton OpenLVD : forçage immédiat de l'ouverture du LVD
        /// </summary>
        private SetValueCode SetOpenLvd(string a) // SW
        {
            // L'application ne tourne pas correctement, on annule la commande
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }

            // Logique de déclanchement ...
            // On fixe le drapeau aussi ici.
            MyBattery.ForceOpenLvd = true;

            // Ecrit dansl'historique
            DCsyst.AddEvent(new ElementEvent(
                                0,
                                CStrDcSys.ManualLvdOpenRequest,
                                CStrDcSys.Lvd,
                                null,
                                SeverityType.Major,
                                EventType.Information
                                ));
            return SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Réarmement du LVD  => Annulation de la demande d'ouverture LVD
        /// </summary>
        private SetValueCode SetRearmLvd(string a) // SW
        {
            // L'application ne tourne pas correctement, on annule la commande
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }

            // Clearing the flag cancels a manual open request; IsLvdOpen may still report open
            // through alarm bit 17 or MustOpenLvd.
            MyBattery.ForceOpenLvd = false;

            DCsyst.AddEvent(new ElementEvent(
                           0,
                           (CStrDcSys.ManualLvdOpenRequestCanceled),
                           (CStrDcSys.Lvd),
                           null,
                           SeverityType.Major,
                           EventType.Information
                           ));
            return SetValueCode.CommandExecuted;


        }

        /// <summary> Correction de la valeur de décalage en courant batterie
        /// </summary>
        private SetValueCode SetCorrectIbatOffset(string a) // SW
        {
            // L'application ne tourne pas correctement, on annule la commande
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }

            // Logique de déclanchement ...
            CmdCorrectIbatOffset();
            return SetValueCode.CommandExecuted;
        }

        
        /// <summary>
        /// Remise à zéro de l'intégration du courant batterie
        /// </summary>
        private SetValueCode SetResetBatCurrentIntegration(string a) // SW
        {
            // L'application ne tourne pas correctement, on annule la commande
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }

            // Logique de déclanchement ...
            CmdResetBatCurrentIntegration();
            return SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Remise à zéro de l'état du dernier test batterie
        /// </summary>
        private SetValueCode SetResetLastBatTestState(string a) // SW
        {
            // L'application ne tourne pas correctement, on annule la commande
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }

            // Logique de déclanchement ...

            CmdResetLastBatTestState();

            return SetValueCode.CommandExecuted;


        }

        /// <summary>
        /// Sauvegarde de la configuration
        /// </summary>
        private SetValueCode SetSaveConfig(string a) // SW
        {
            // Logique de déclanchement ...
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }
            // The save result maps to CommandExecuted or CommandError, so a failed save is visible
            // to the caller.
            return CmdSaveConfig() ? SetValueCode.CommandExecuted : SetValueCode.CommandError;
        }

        /// <summary>
        /// Ecriture de l'identifiant logiciel spécifique
        /// </summary>
        private SetValueCode SetSoftSpecificId(string value) // RW
        {
            try
            {
                if (!ApplicationOk)
                {
                    return SetValueCode.CommandCanceled;
                }

                UInt32 dummyValue = 0;

                // The MCU master is checked before parsing, so a missing node cancels the command
                // even when the value is valid.
                if (MyNodeMcuMaster == null)
                {
                    return SetValueCode.CommandCanceled;
                }

                // Accepted ids are 0..100. The factory access code is written before the id and
                // CmdSaveConfig runs after it, and a reboot is then requested. CmdSaveConfig's
                // result is ignored here.
                if (value.TryParseAndWriteUInt(ref dummyValue, 0, 100))
                {
                    // Put factory access codeSetFactoryAccess, dummy value; 0x1234
                    MyNodeMcuMaster.CoSetFactoryAccess.Write(0x1234);
                    MyNodeMcuMaster.CoConfSoftSpecificId.Write(dummyValue);
                    // trigger storage
                    CmdSaveConfig();
                    // demande de redémarrage
                    CompasGlobals.RebootMgr.MustReboot = true;
                    return SetValueCode.CommandExecuted;
                }
                else
                {
                    return SetValueCode.BadArgument;
                }

            }
            catch
            {
                return SetValueCode.BadArgument;
            }
        }

        /// <summary>
        /// Lecture de l'identifiant logiciel spécifique
        /// </summary>
        private String GetSoftSpecificId() // RW
        {
            if (MyNodeMcuMaster == null)
            {
                // Without an MCU master the id reads as "0", formatted invariantly, unlike the
                // culture-specific counters.
                return "0";
            }
            else
            {
                return MyNodeMcuMaster.CoConfSoftSpecificId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// SetCounterDig4
        /// Ecriture du compteur Dig4
        /// </summary>
        private SetValueCode SetCounterDig4(string value) // SW
        {
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }

            // Regardons notre valeur
            try
            {
                // UInt32.Parse rejects null, negative, non-numeric and overflowing text by
                // throwing; every such input ends up as BadArgument.
                UInt32 myValue = UInt32.Parse(value);

                // Valeur acceptée
                CmdSetCounterDig4(myValue);
                return SetValueCode.CommandExecuted;
            }
            catch
            {
                // Ignore it ...
            }

            return SetValueCode.BadArgument;
        }

        /// <summary>
        /// Lecture du compteur Dig4
        /// </summary>
        private String GetCounterDig4() // RW
        {
            if (MyNodeMcuMaster != null)
            {
                return MyNodeMcuMaster.CoCounterDig4.Value.ToString(ZalmeMex.Features.Strings.StringMgr.TheCultureInfo);
            }
            else
            {
                // An empty string, not "0", is returned when no MCU master exists.
                return "";
            }
        }

        /// <summary>
        /// Durée d'impulsion du relais 1
        /// </summary>
        private SetValueCode SetCounterPulse1(string value) // SW
        {
            try
            {
                // L'application ne tourne pas correctement, on annule la commande
                if (!ApplicationOk)
                {
                    return SetValueCode.CommandCanceled;
                }

                // Regardons notre valeur
                UInt32 myValue = 0;
                // The pulse duration must lie in 0..3600. CommandExecuting is returned, not
                // CommandExecuted, and a missing MCU master yields InvalidData instead of
                // CommandCanceled.
                if (!value.TryParseAndWriteUInt(ref myValue, 0, 3600))
                {
                    // pas possible ...
                    return SetValueCode.InvalidData;
                }

                // Logique de déclanchement ...
                if (MyNodeMcuMaster != null)
                {
                    CounterRelayPulse1 = myValue;
                    return SetValueCode.CommandExecuting;
                }
                else
                {
                    return SetValueCode.InvalidData;
                }

            }
            catch
            {
                return SetValueCode.BadArgument;
            }
        }

        private static String GetCounterPulse1()  // RO
        {
            // The value reported here is the constant "5", whatever SetCounterPulse1 stored.
            return "5";
        }

        /// <summary>
        /// Durée d'impulsion du relais 2
        /// </summary>
        private SetValueCode SetCounterPulse2(string value) // SW
        {
            try
            {
                // L'application ne tourne pas correctement, on annule la commande
                if (!ApplicationOk)
                {
                    return SetValueCode.CommandCanceled;
                }

                // Regardons notre valeur
                UInt32 myValue = 0;
                if (!value.TryParseAndWriteUInt(ref myValue, 0, 3600))
                {
                    // pas possible ...
                    return SetValueCode.InvalidData;
                }

                // Logique de déclanchement ...
                if (MyNodeMcuMaster != null)
                {
                    CounterRelayPulse2 = myValue;
                    return SetValueCode.CommandExecuting;
                }
                else
                {
                    return SetValueCode.InvalidData;
                }

            }
            catch
            {
                return SetValueCode.BadArgument;
            }
        }

        private static String GetCounterPulse2()  // RO
        {
            return "5";
        }

        /// <summary>
        /// Durée d'impulsion du relais 3
        /// </summary>
        private SetValueCode SetCounterPulse3(string value) // SW
        {
            try
            {
                // L'application ne tourne pas correctement, on annule la commande
                if (!ApplicationOk)
                {
                    return SetValueCode.CommandCanceled;
                }

                // Regardons notre valeur
                UInt32 myValue = 0;
                if (!value.TryParseAndWriteUInt(ref myValue, 0, 3600))
                {
                    // pas possible ...
                    return SetValueCode.InvalidData;
                }

                // Logique de déclanchement ...
                if (MyNodeMcuMaster != null)
                {
                    CounterRelayPulse3 = myValue;
                    return SetValueCode.CommandExecuting;
                }
                else
                {
                    return SetValueCode.InvalidData;
                }

            }
            catch
            {
                return SetValueCode.BadArgument;
            }
        }

        private static String GetCounterPulse3()  // RO
        {
            return "5";
        }

        /// <summary>
        /// Durée d'impulsion du relais 4
        /// </summary>
        private SetValueCode SetCounterPulse4(string value) // SW
        {
            try
            {
                // L'application ne tourne pas correctement, on annule la commande
                if (!ApplicationOk)
                {
                    return SetValueCode.CommandCanceled;
                }

                // Regardons notre valeur
                UInt32 myValue = 0;
                if (!value.TryParseAndWriteUInt(ref myValue, 0, 3600))
                {
                    // pas possible ...
                    return SetValueCode.InvalidData;
                }

                // Logique de déclanchement ...
                if (MyNodeMcuMaster != null)
                {
                    CounterRelayPulse4 = myValue;
                    return SetValueCode.CommandExecuting;
                }
                else
                {
                    return SetValueCode.InvalidData;
                }

            }
            catch
            {
                return SetValueCode.BadArgument;
            }
        }

        private static String GetCounterPulse4()  // RO
        {
            return "5";
        }
        /// <summary>
        /// Activation de la gestion multi-branches
        /// </summary>
        private SetValueCode SetMultipleStringMgmt(string value) // RW
        {
            try
            {
                // This setter does not check ApplicationOk, only that an MCU master exists.
                if (MyNodeMcuMaster == null)
                {
                    return SetValueCode.CommandCanceled;
                }
                bool dummy = false;

                if (value.TryParseAndWriteBoolean(ref dummy))
                {
                    MyNodeMcuMaster.EnableMultipleStringMgmt(dummy);
                    return SetValueCode.Ok;
                }
                else
                {
                    return SetValueCode.BadArgument;
                }
            }
            catch
            {
                return SetValueCode.BadArgument;
            }
        }


        private String GetMultipleStringMgmt()
        {
            // Only the raw value 255 reads as "True"; any other status reads as "False".
            return ((MyNodeMcuMaster != null) && (MyNodeMcuMaster.CoOpNetMultipleStringManagementStatus.Value == 255)) ? "True" : "False";
        }

        // Surtension système
        private bool IsSystemOverVoltage()
        {

            // Each Is... alarm getter reads one bit index of _alarmVector; the index ties the
            // getter to its alarm and must not be renumbered.
            return AlarmVector(5, this._alarmVector);
        }

        // Défaut Secteur ...
        private bool IsMainsFailure()
        {
            // Full failure means no rectifier is active while at least one reports AC fail. It is
            // mutually exclusive with IsPartialMainsFailure, which needs at least one active
            // rectifier.
            return ((NumberRectActive == 0) && (NumberRectAcFail != 0));
        }

        private bool IsPartialMainsFailure()
        {
            // Partial failure means some rectifiers report AC fail while others are still active.
            // With zero AC fails neither alarm is raised.
            return ((NumberRectAcFail > 0) && (NumberRectActive != 0));
        }


        private bool IsMainsLow()
        {
            // Only these three models compare phase voltages here; all other models read bit 8 of
            // the alarm vector.
            if (this.McuModel == ZalmeMex.Models.PellaNors.MCU30110M6 ||
                this.McuModel == ZalmeMex.Models.PellaNors.MCU3096 ||
                this.McuModel == ZalmeMex.Models.PellaNors.MCU3048M6)
            {
                // Handle hysteresis depending of event state ...
                float dummyLowLimit = Phase123LowLimit.Value;

                // Hysteresis: once the alarm is on, the limit is raised by Phase123Hysteresis, so
                // the voltage must climb above limit + hysteresis to clear it. Example: limit 180,
                // hysteresis 5 gives on below 180 and off at 185 or more.
                if (Ea08MainsLow.IsOn)
                {
                    dummyLowLimit += Phase123Hysteresis.Value;
                }

                // A reading of exactly -1.0 (within 0.1) is excluded, so a phase reporting -1
                // never raises the alarm; every other reading below the limit does.
                bool dummy1 = (((Phase1Voltage.Value < dummyLowLimit)) && (Math.Abs(Phase1Voltage.Value + 1.0f) > 0.1f));
                bool dummy2 = (((Phase2Voltage.Value < dummyLowLimit)) && (Math.Abs(Phase2Voltage.Value + 1.0f) > 0.1f));
                bool dummy3 = (((Phase3Voltage.Value < dummyLowLimit)) && (Math.Abs(Phase3Voltage.Value + 1.0f) > 0.1f));

                return ((dummy1) || (dummy2) || (dummy3));
            }
            else
            {
                // Logique de la carte LANDATRA
                return AlarmVector(8, this._alarmVector);
            }
        }


        private bool IsMainsHigh()
        {
            if (this.McuModel == ZalmeMex.Models.PellaNors.MCU30110M6 ||
                this.McuModel == ZalmeMex.Models.PellaNors.MCU3096 ||
                this.McuModel == ZalmeMex.Models.PellaNors.MCU3048M6)
            {
                // Handle hysteresis depending of event state ...
                float dummyHighLimit = Phase123HighLimit.Value;

                // Mirror of the low case: while the alarm is on, the limit drops by the
                // hysteresis. Example: limit 260, hysteresis 5 gives on above 260 and off at 255
                // or less.
                if (Ea09MainsHigh.IsOn)
                {
                    dummyHighLimit -= Phase123Hysteresis.Value;
                }

                // The same -1.0 exclusion as in IsMainsLow applies to each phase here.
                bool dummy1 = (((Phase1Voltage.Value > dummyHighLimit)) && (Math.Abs(Phase1Voltage.Value + 1.0f) > 0.1f));
                bool dummy2 = (((Phase2Voltage.Value > dummyHighLimit)) && (Math.Abs(Phase2Voltage.Value + 1.0f) > 0.1f));
                bool dummy3 = (((Phase3Voltage.Value > dummyHighLimit)) && (Math.Abs(Phase3Voltage.Value + 1.0f) > 0.1f));

                return ((dummy1) || (dummy2) || (dummy3));
            }
            else
            {
                // Other MCU models never report mains high from this method.
                return (false);
            }
        }


        /// <summary>
        /// Default Numbers of rectifier
        /// </summary>
        private bool IsRectifierNumberDefault()
        {
            // Raised when fewer rectifiers are present than the configured minimum; equal counts
            // do not alarm.
            return (NumberRectPresent < ConfMinimalNumberOfRectifiers);
        }


        /// <summary>
        ///  Default Battery test not completely passed ...
        /// </summary>
        private bool IsBatteryTestNotPassed()
        {
            // For time-based tests, FailedTimeout and FailedCanceled count as not failed, and so
            // do Idle and OnGoing. Any other state of string 1, or of string 2 when multiple
            // strings are supported, is reported.
            if ((this.DcSysModel != null) &&
                (this.DcSysModel.MyConfigTestBat.TestType == BatteryTestType.Time))
            {
                if ((MyBatteryTestState != BatteryTestState.FailedTimeout) &&
                    (MyBatteryTestState != BatteryTestState.FailedCanceled) &&
                    (MyBatteryTestState != BatteryTestState.Success) &&
                    (MyBatteryTestState != BatteryTestState.OnGoing) &&
                    (MyBatteryTestState != BatteryTestState.Idle))
                {
                    return (true); // Failed
                }
                // Multi String ON ?
                if ((ProxyOptions.SupportMultipleString) &&
                    (MyBatteryTestState2 != BatteryTestState.FailedTimeout) &&
                    (MyBatteryTestState2 != BatteryTestState.FailedCanceled) &&
                    (MyBatteryTestState2 != BatteryTestState.Success) &&
                    (MyBatteryTestState2 != BatteryTestState.OnGoing) &&
                    (MyBatteryTestState2 != BatteryTestState.Idle))
                {
                    return (true); // Failed
                }
                return (false);
            }

            // For other test types FailedTimeout is reported as not passed, while FailedCanceled,
            // Success, OnGoing and NeverTested are not.
            return ((MyBatteryTestState != BatteryTestState.FailedCanceled) &&
                (MyBatteryTestState != BatteryTestState.Success) &&
                (MyBatteryTestState != BatteryTestState.OnGoing) &&
                (MyBatteryTestState != BatteryTestState.NeverTested));
        }


        /// <summary>
        ///  Default battery over heat ...
        /// </summary>
        private bool IsBatteryOverHeat()
        {
            return (AlarmVector(14, this._alarmVector));
        }

        /// <summary>
        /// Default LVD Input
        /// </summary>
        private bool IsLvdOpen()
        {
            try
            {
                // Mono-Module unit doesn't use SetEvent(LVD)
                // Event is forced by model
                if ((this.McuModel == ZalmeMex.Models.PellaNors.MCU1848M6) ||
                    (this.McuModel == ZalmeMex.Models.PellaNors.MCU1X6))
                {
                    return (MyBattery.MustOpenLvd);
                }
                else
                {
                    return (AlarmVector(17, this._alarmVector) || (MyBattery.MustOpenLvd));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is logged and the LVD is reported as closed rather than propagated
                // to the caller.
                CompasGlobals.Debug.DebugStringsExceptions.AddException(ex);
                return false;
            }
        }

        /// <summary>
        /// Default after LVD "idle time" of the Battery Converter 
        /// </summary>
        private bool IsLvdIdleTime()
        {
            return (AlarmVector(18, this._alarmVector));
        }

        /// <summary>
        /// Battery temperature NC alarm
        /// </summary>
        private bool IsBatteryTemperatureNc()
        {
            return (AlarmVector(19, this._alarmVector));
        }

        /// <summary>
        /// Battery temperature SD alarm
        /// </summary>
        private bool IsBatteryTemperatureSd()
        {
            // The SD alarm is also raised when battery temperature exceeds 300, even if bit 20 is
            // clear.
            return ((AlarmVector(20, this._alarmVector)) || (MyBattery.Temperature > 300.0f));
        }

        /// <summary>
        ///  Default "relay output Low Attenuation" => Alarm state updates ... Seuil CO Temp
        /// </summary>
        private bool IsLowAttenuationAlarm()
        {
            return (AlarmVector(25, this._alarmVector));
        }

        /// <summary>
        /// Fan dirty Alarm
        /// </summary>
        private bool IsFanDirty()
        {
            return (AlarmVector(26, this._alarmVector));
        }

        /// <summary>
        ///  Default "relay output Low Attenuation" => Alarm state updates ...
        /// </summary>
        private bool IsLowAttenuationAlarm2()
        {
            return (AlarmVector(27, this._alarmVector));
        }

        /// <summary>
        /// Last DC product test failure
        /// </summary>
        private bool IsLastDcProductTestFailure()
        {
            return (AlarmVector(28, this._alarmVector));
        }

        /// <summary>
        /// Dc module Off (rectifier)
        /// </summary>
        private bool IsDcModuleOff()
        {
            return (AlarmVector(29, this._alarmVector));
        }

        /// <summary>
        /// test is pending (non completed)
        /// </summary>
        private bool IsTestPending()
        {
            return (AlarmVector(30, this._alarmVector));
        }

        private bool IsAlarmVectorBit31()
        {
            return (AlarmVector(31, this._alarmVector));
        }

        private bool IsAlarmVectorBit32()
        {
            return (AlarmVector(32, this._alarmVector));
        }

        private bool IsInput9Active()
        {
            // XOR => les états différents ..
            return ((MyNodeMcuMaster == null) ? false : !(MyNodeMcuMaster.Dig09 == _input9IsNC.Value));
        }

        private bool IsInput10Active()
        {
            return ((MyNodeMcuMaster == null) ? false : !(MyNodeMcuMaster.Dig10 == _input10IsNC.Value));
        }

        private bool IsInput11Active()
        {
            return ((MyNodeMcuMaster == null) ? false : !(MyNodeMcuMaster.Dig11 == _input11IsNC.Value));
        }

        private bool IsBat1Disconnected()
        {
            return (MyBattery.BatteryCustomStatus.Bat1Disconnected);
        }

        private bool IsBat2Disconnected()
        {
            return (MyBattery.BatteryCustomStatus.Bat2Disconnected);
        }

        private bool IsDcPoweredRectInputFailure()
        {
            // Alarme DigRectAExt 
            return ((NumberDcPoweredRectActive == 0) && (NumberDcPoweredRectInputFail != 0));
        }

        private bool IsPartialDcPoweredRectInputFailure()
        {
            // Alarme DigRectAExt 
            return ((NumberDcPoweredRectInputFail > 0) && (NumberDcPoweredRectActive != 0));
        }

        private bool IsPartialDcPoweredRectDcFailure()
        {
            // Alarme DigRectInDefPart 
            return ((NumberDcPoweredRectDcFail > 0) &&
                    // Prend en compte la case automatique de MAJ d'état de l'alarme ...
                    (!Ea55DcInputFailure.MyAlarmLiveState.AlarmValue()) &&
                    (!Ea61MoreThanOneDcPoweredRectifierFailure.MyAlarmLiveState.AlarmValue()));
        }

        private bool IsDcPoweredRectDcFailure()
        {

            // Alarme DigRectInDef 
            return ((NumberDcPoweredRectDcFail > 1) && (!Ea55DcInputFailure.MyAlarmLiveState.AlarmValue()));

        }

        private bool IsApplicationNotOk()
        {
            return (!ApplicationOk);
        }

        private bool IsRescueBranchDisconnectionAllowed()
        {
            return _rescueBranchDisconnectionAllowed;
        }

        private bool IsInternalFailure()
        {
            return (!_internalIsOk);
        }


        private bool IsBatteryTest1Failed()
        {
            // Say OK during OnGoing state
            return ((MyBatteryTestState != BatteryTestState.Success) &&
                (MyBatteryTestState != BatteryTestState.FailedCanceled) &&
                (MyBatteryTestState != BatteryTestState.FailedTimeout) &&
                (MyBatteryTestState != BatteryTestState.OnGoing) &&
                (MyBatteryTestState != BatteryTestState.NeverTested));
        }

        private bool IsBatteryTest2Failed()
        {
            // Say OK during OnGoing state ...
            return ((MyBatteryTestState2 != BatteryTestState.Success) &&
                (MyBatteryTestState2 != BatteryTestState.FailedCanceled) &&
                (MyBatteryTestState2 != BatteryTestState.FailedTimeout) &&
                (MyBatteryTestState2 != BatteryTestState.OnGoing) &&
                (MyBatteryTestState2 != BatteryTestState.NeverTested));

        }


        private String GetNimhBatModeString() // RO
        {
            return ZalmeMex.Elements.SomeEnum.NiMhBatModeToString(_myNimhBatMode).Str;
        }

        private Object GetNimhBatModeValue() // RO
        {
            return (int)(_myNimhBatMode);
        }

        private String GetPowerMaxString() // RO
        {
            return MyDcOutput.PowerMax.ToString("F1", ZalmeMex.Features.Strings.StringMgr.TheNumberFormat);
        }
        private Object GetPowerMax() // RO
        {
            return (MyDcOutput.PowerMax);
        }

        private String GetCurrentMaxString() // RO
        {
            return MyDcOutput.CurrentMax.ToString("F1", ZalmeMex.Features.Strings.StringMgr.TheNumberFormat);
        }
        private Object GetCurrentMax() // RO
        {
            return (MyDcOutput.CurrentMax);
        }

        private String GetConverterPowerString() // RO
        {
            return MyDcOutput.ConverterPower.ToString("F1", ZalmeMex.Features.Strings.StringMgr.TheNumberFormat);
        }
        private Object GetConverterPower() // RO
        {
            return (MyDcOutput.ConverterPower);
        }

        private String GetConverterCurrentString() // RO
        {
            return MyDcOutput.ConverterCurrent.ToString("F1", ZalmeMex.Features.Strings.StringMgr.TheNumberFormat);
        }
    }
}
