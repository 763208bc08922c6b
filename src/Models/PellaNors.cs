/*
 * Holds the fixed catalogue of supported products as static readonly fields and answers lookups
 * and listings over it. Every product is built with ListProduct as its first argument. Each small
 * Tmp field after a declaration runs an inline delegate at initialization, which attaches a
 * rectifier model, extra hardware versions or compatible rectifiers to the product above it. The
 * static constructor runs after all field initializers, which run in textual order, and sorts
 * ListProduct by runtime type into the MCU and rectifier lists. Lookups by xml file name or
 * software code scan those lists in declaration order and return the first match, while the Hmtl
 * and CSV methods render the whole catalogue.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace ZalmeMex.Models
{
    /// <summary>
    /// As a static class, all its initializers run once, on first use of any member; an exception
    /// in any of them, such as a Tmp delegate reading a field not yet set, makes every later access
    /// fail with a TypeInitializationException.
    /// </summary>
    public static class PellaNors
    {
        /// <summary>
        /// Declared before every product because static initializers run in textual order: a
        /// product declared above this line would be handed a null list. The field is readonly, but
        /// the list itself stays mutable.
        /// </summary>
        public static readonly List<PellaNor> ListProduct = new List<PellaNor>();
        /// <summary>
        /// Filled only by UpdateTypedList, so it stays empty until the static constructor body has
        /// run.
        /// </summary>
        public static readonly List<PellaNorMCU> ListProductMCU = new List<PellaNorMCU>();
        /// <summary>
        /// Filled by UpdateTypedList with the entries whose runtime type is PellaNorRectifier or a
        /// subclass and that are not PellaNorMCU.
        /// </summary>
        public static readonly List<PellaNorRectifier> ListProductRectifier = new List<PellaNorRectifier>();

        #region General Products
        // General
        public static readonly PellaNor GenCompas = new PellaNor(ListProduct, PellaNor.ProductType.General, "COMPAS", "4004 110 96531", "SOFT 000031 XX", "Comp@s Platform Card", "");
        #endregion

        #region Sys Products
        // Sys
        public static readonly PellaNor Sam0948 = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "SAM0948", " 9413 060 95131", "SOFT 000003 XX", "Site management card", "Site and infrastructure management card, 2 connections (RJ25) for card reader and door lock and 1 I/O connector (Sub-D26) - Captin FA and Captin BW lines");
        /// <summary>
        /// An empty long description is passed as is, so the Hmtl and CSV outputs carry an empty
        /// cell or column for it.
        /// </summary>
        public static readonly PellaNor Adio9Lordador = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "ADIO 9", "9413 060 05091", "SOFT 000094 XX", "Custom I/O module Lordador", "");
        public static readonly PellaNor Adio7 = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "ADIO 7", "9413 060 05071", "SOFT 000095 XX", "Standard I/O module D24 T7", "I/O module with 24 digital inputs and 7 inputs for temperature measurement");
        public static readonly PellaNor Adio8 = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "ADIO 8", "9413 060 05081", "SOFT 000096 XX", "Standard I/O module D9 ACR5 LVD PLD DCR2", "I/O module with 9 digital inputs, 5 relays for AC, Low Voltage Disconnection, Partial Load Disconnection and 2 relays for outputs");
        public static readonly PellaNor Adio10 = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "ADIO 10", "9413 060 05101", "SOFT 000099 XX", "Standard I/O module DC systems used as standard IO module", "I/O module with 2 inputs for temperature measurement, 4 voltage measurements, 2 current measurements, 8 digital inputs and 8 relays");
        /// <summary>
        /// Shares its hardware and software references with Adio10 above but is a separate object
        /// with its own name, so name-based lookup tells them apart; its ProductType is UccDcSystem
        /// although it sits among the Sys entries.
        /// </summary>
        public static readonly PellaNor Adio10ForDcSystem = new PellaNor(ListProduct, PellaNor.ProductType.UccDcSystem, "ADIO 10 For Cordex Control", "9413 060 05101", "SOFT 000099 XX", "Standard I/O module DC systems used as dc system", "I/O module with 2 inputs for temperature measurement, 4 voltage measurements, 2 current measurements, 8 digital inputs and 8 relays");
        public static readonly PellaNor SysBiom = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "BIOM", "9413 060 05051", "SOFT 000037 XX", "COMP@S BASIC I/O MODULE SYS BIOM", "12 Digital Inputs, 4 output relay, 2 temperature sensors");
        #endregion

        #region MCU Remote Products
        // MCU Remote
        public static readonly PellaNor Cem03RemoteSite = new PellaNor(ListProduct, PellaNor.ProductType.MCURemoteSite, "CEM03_Remote_Site", "9413 044 89421", "SOFT 000022 XX", "Monitoring for Central Up Converter system", "Central monitoring card for 4 down converter cards with CAN IN/CAN OUT and 4 relays");
        /// <summary>
        /// These three entries share one hardware reference, software code and short description
        /// and differ only in name and ProductType; as plain PellaNor objects they join neither
        /// typed list.
        /// </summary>
        public static readonly PellaNor Cem03UpConverterSystem = new PellaNor(ListProduct, PellaNor.ProductType.McuupConverterSystem, "CEM03_Up_Converter_System", "9413 044 89421", "SOFT 000022 XX", "Monitoring for Central Up Converter system", "Central monitoring card for 4 down converter cards with CAN IN/CAN OUT and 4 relays");
        public static readonly PellaNor Cem03RemotePowerFeedingSystem = new PellaNor(ListProduct, PellaNor.ProductType.MCURemotePowerFeedingSystem, "CEM03_Remote_Power_Feeding_System", "9413 044 89421", "SOFT 000022 XX", "Monitoring for Central Up Converter system", "Central monitoring card for 4 down converter cards with CAN IN/CAN OUT and 4 relays");
        #endregion

        // T2S Products
        public static readonly PellaNor InvT2SInverter = new PellaNor(ListProduct, PellaNor.ProductType.T2sInverter, "Inverter Module (T2S)", "", "", "Inverter (Bravo, Media, Nova, etc.), managed by T2S", "");
        /// <summary>
        /// The T2S entries have empty references, so their CSV lines carry empty reference columns.
        /// </summary>
        public static readonly PellaNor InvSystemT2S = new PellaNor(ListProduct, PellaNor.ProductType.T2sInverterSystem, "Inverter System (T2S)", "", "", "Inverter System (With Bravo, Media, Nova, etc. ), managed by T2S", "");

        #region RECTIFIER PRODUCTS
        /// <summary>
        /// Entries from here are PellaNorRectifier. Whether one reaches ListProductRectifier
        /// depends on its runtime type, not on its ProductType value.
        /// </summary>
        public static readonly PellaNorRectifier RectCXRF48300W = new PellaNorRectifier(ListProduct, PellaNor.ProductType.Rectifier, "CXRF 48-300W", "9411 010 35011", "SOFT 000101 XX", "300W high efficiency rectifier", "Cordex HP 300W, high efficiency switched mode rectifier, -48Vdc fixed output");
        /// <summary>
        /// Its delegate runs during static initialization to set the rectifier model of
        /// RectCXRF48300W, declared just above, and the field keeps that same object; placed before
        /// that declaration, it would dereference a null field and fail the type initializer.
        /// </summary>
        static PellaNorRectifier RectTmpCxrf = new Func<PellaNorRectifier>(delegate { RectCXRF48300W.rectModel = RectifierModel.ECOR0348TN; return RectCXRF48300W; })();
        public static readonly PellaNorRectifier RectECOR0348 = new PellaNorRectifier(ListProduct, PellaNor.ProductType.Rectifier, "ECOR0348", "9411 010 35001", "SOFT 000097 XX", "Rectifer 300W -54V", "Replaced by CXRF 48-300W");
        /// <summary>
        /// Same pattern for RectECOR0348: each Tmp field must follow the product it changes.
        /// </summary>
        static PellaNorRectifier RectTmpEcor = new Func<PellaNorRectifier>(delegate { RectECOR0348.rectModel = RectifierModel.ECOR0348TN; return RectECOR0348; })();
        /// <summary>
        /// No Tmp field sets a rectifier model for this entry, nor for CDC1548TN, CAR1024TP,
        /// CAR30110TP or CAR30125TP below.
        /// </summary>
        public static readonly PellaNorRectifier RectCAR0548TN = new PellaNorRectifier(ListProduct, PellaNor.ProductType.RectifierNoCan, "CAR0548TN", "9411 010 55001", "NO SOFT", "500W switched mode rectifier", "500W switched mode rectifier, -48Vdc fixed output");
        public static readonly PellaNorRectifier RectCAR0948TN = new PellaNorRectifier(ListProduct, PellaNor.ProductType.Rectifier, "CAR0948TN-1A", "9411 010 95001", "SOFT 000092 XX", "850W switched mode rectifier", "850W switched mode rectifier, -48Vdc fixed output");
        /// <summary>
        /// Attaches a second hardware version, CAR0948TN-2A, to CAR0948TN-1A; that version is not a
        /// product of its own, so it is not in ListProduct and no lookup in this class returns it.
        /// The RectifierType the delegate returns is only what this field keeps.
        /// </summary>
        static RectifierType RectTmp1 = new Func<RectifierType>(delegate { RectCAR0948TN.listOtherHwVersions = new List<PellaNorOtherHwVersion>() { new PellaNorOtherHwVersion("CAR0948TN-2A", "9411 010 95011", "850W switched mode rectifier", "850W switched mode rectifier, -48Vdc fixed output. - non standard front plate") }; return RectifierType.Std; })();
		/// <summary>
		/// A separate initializer after RectTmp1; both run before any MCU declaration refers to
		/// RectCAR0948TN.
		/// </summary>
		static RectifierType RectTmp2 = new Func<RectifierType>(delegate { RectCAR0948TN.rectModel = RectifierModel.CAR0948TN; return RectifierType.Std; })();
        public static readonly PellaNorRectifier RectCAR0948TN3A = new PellaNorRectifier(ListProduct, PellaNor.ProductType.Rectifier, "CAR0948TN-3A", "9411 010 95031", "SOFT 000084 XX", "850W switched mode rectifier, AC & DC input", "850W switched mode rectifier, -48Vdc fixed output, AC and DC input");
        /// <summary>
        /// CAR0948TN-3A reuses the CAR0948TN model, just as the two CAR1048TN entries below share
        /// the CAR1048TN model.
        /// </summary>
        static RectifierType RectTmp3 = new Func<RectifierType>(delegate { RectCAR0948TN3A.rectModel = RectifierModel.CAR0948TN; return RectifierType.Std; })();
        public static readonly PellaNorRectifier RectCAR1048TN1A = new PellaNorRectifier(ListProduct, PellaNor.ProductType.Rectifier, "CAR1048TN-1A", "9411 011 05001", "SOFT 000067 XX", "1000W switched mode rectifier", "1000W switched mode rectifier, -48Vdc fixed output");
        static RectifierType RectTmp4 = new Func<RectifierType>(delegate { RectCAR1048TN1A.rectModel = RectifierModel.CAR1048TN; return RectifierType.Std; })();
        public static readonly PellaNorRectifier RectCAR1048TN2A = new PellaNorRectifier(ListProduct, PellaNor.ProductType.Rectifier, "CAR1048TN-2A", "9411 011 05021", "SOFT 000083 XX", "1000W switched mode rectifier, AC & DC input", "1000W switched mode rectifier, -48Vdc fixed output, AC & DC input");
        static RectifierType RectTmp5 = new Func<RectifierType>(delegate { RectCAR1048TN2A.rectModel = RectifierModel.CAR1048TN; return RectifierType.Std; })();
        public static readonly PellaNorRectifier RectCAR1548 = new PellaNorRectifier(ListProduct, PellaNor.ProductType.RectifierNoCan, "CAR1548TN", "9411 011 55001", "NO SOFT", "1500W switched mode rectifier", "1500W switched mode rectifier, -48Vdc fixed output");
        /// <summary>
        /// This delegate returns S1500 and the CAR1848TN and CAR2648TN ones S1800, unlike the Std
        /// returns above; those values stay in the Tmp fields and do not touch the product.
        /// </summary>
        static RectifierType RectTmp6 = new Func<RectifierType>(delegate { RectCAR1548.rectModel = RectifierModel.CAR1548TN; return RectifierType.S1500; })();
        public static readonly PellaNorRectifier RectCAR1848TN1A = new PellaNorRectifier(ListProduct, PellaNor.ProductType.RectifierNoCan, "CAR1848TN-1A", "9411 011 85001", "NO SOFT", "1800W switched mode rectifier", "1800W switched mode rectifier, -48Vdc fixed output");
        static RectifierType RectTmp7 = new Func<RectifierType>(delegate { RectCAR1848TN1A.rectModel =RectifierModel.CAR1848TN; return RectifierType.S1800; })();
        public static readonly PellaNorRectifier RectCAR1848TN2A = new PellaNorRectifier(ListProduct, PellaNor.ProductType.RectifierNoCan, "CAR1848TN-2A", "9411 011 85011", "NO SOFT", "1800W switched mode rectifier extended input range", "1800W switched mode rectifier, -48Vdc fixed output, 150-280Vac input");
		static RectifierType RectTmp8 = new Func<RectifierType>(delegate { RectCAR1848TN2A.rectModel = RectifierModel.CAR1848TN; return RectifierType.S1800; })();
        public static readonly PellaNorRectifier RectCAR2648TN = new PellaNorRectifier(ListProduct, PellaNor.ProductType.RectifierNoCan, "CAR2648TN", "9411 012 65001", "SOFT 000075 XX", "1800W switched mode rectifier extended input range", "1800W switched mode rectifier, -48Vdc fixed output, 150-280Vac input");
        static RectifierType RectTmp9 = new Func<RectifierType>(delegate { RectCAR2648TN.rectModel = RectifierModel.CAR2648TN; return RectifierType.S1800; })();
        public static readonly PellaNorRectifier RectCDC1548TN = new PellaNorRectifier(ListProduct, PellaNor.ProductType.RectifierNoCan, "CDC1548TN", "9413 000 88001", "NO SOFT", "1500W DC/DC converter 110-220Vin/48Vout", "1500W DC/DC converter 110-220Vin/48Vout");

        /// <summary>
        /// Neither the name nor the type name suggests a subclass of PellaNorRectifier.
        /// ListProductRectifier picks these up only if the class derives from it.
        /// </summary>
        public static readonly PellaNorCordexRectifier Cordex4Kw = new PellaNorCordexRectifier(ListProduct, PellaNor.ProductType.RectifierCordex, "Cordex 4KW", "Cordex 4KW", "", "", "Rectifier Cordex 48V 4kW");
        /// <summary>
        /// Here the name and hardware reference arguments carry the same text and the software
        /// reference is empty.
        /// </summary>
        public static readonly PellaNorCordexRectifier Cordex2dot4Kw = new PellaNorCordexRectifier(ListProduct, PellaNor.ProductType.RectifierCordex, "Cordex 2.4KW", "Cordex 2.4KW", "", "", "Rectifier Cordex 48V 2.4kW");

        public static readonly PellaNorRectifier RectCAR1024TP = new PellaNorRectifier(ListProduct, PellaNor.ProductType.RectifierNoCan, "CAR1024TP", "9411 011 02001", "NO SOFT", "1000W switched mode rectifier", "1000W switched mode rectifier, +24Vdc fixed output");                               
        public static readonly PellaNorRectifier RectCAR30110TP = new PellaNorRectifier(ListProduct, PellaNor.ProductType.Rectifier, "CAR30110TP", "9411 013 07001", "SOFT 000065 XX", "3000W +110V switched mode rectifier", "3000W switched mode rectifier, +110Vdc fixed output");
        public static readonly PellaNorRectifier RectCAR30125TP = new PellaNorRectifier(ListProduct, PellaNor.ProductType.Rectifier, "CAR30125TP", "9411 013 07011", "SOFT 000068 XX", "3000W +125V switched mode rectifier", "3000W switched mode rectifier, +125Vdc fixed output");
        #endregion

        #region MCU PRODUCTS
        /// <summary>
        /// PellaNorMCU fixes ProductType.MCU itself, so MCUs pass no type.
        /// </summary>
        public static readonly PellaNorMCU MCU0348M4 = new PellaNorMCU(ListProduct, "MCU0348M4", "9413 060 10131", "SOFT 000081 XX", "1U high controller with LCD display", "Monitoring and control unit, 1U high with LCD display, USB and Ethernet port - Captin300 line");
        /// <summary>
        /// Attaches MCU0348LP as another hardware version of MCU0348M4 and returns MCU0348M4
        /// itself, so Tmp21 and MCU0348M4 refer to the same object.
        /// </summary>
        static PellaNorMCU Tmp21 = new Func<PellaNorMCU>(delegate {MCU0348M4.listOtherHwVersions = new List<PellaNorOtherHwVersion>() { new PellaNorOtherHwVersion("MCU0348LP", "9413 060 10141", "Low profile controller (1/2U high)", "Low profile monitoring and control unit for CAPTIN300 line") };  return MCU0348M4; })();
        /// <summary>
        /// Both rectifiers listed are declared in the rectifier region above, which initializes
        /// first; were the MCU region moved above it, these lists would hold null entries.
        /// </summary>
        static PellaNorMCU Tmp22 = new Func<PellaNorMCU>(delegate { MCU0348M4.CompatibleRectifiers = new List<PellaNorRectifier>() { RectECOR0348, RectCXRF48300W }; return MCU0348M4;})();
        /// <summary>
        /// Carries the same software reference as MCU0348M4; if SoftwareIsMatching accepts a code
        /// for both, GetMCUProductFromSoftwareCode returns MCU0348M4 because it comes earlier in
        /// the list.
        /// </summary>
        public static readonly PellaNorMCU MCU0548M4 = new PellaNorMCU(ListProduct, "MCU0548M4", "9413 060 55101", "SOFT 000081 XX", "Controller with basic site monitoring functions (4x500W)", "Monitoring and control unit with front connector for site monitoring - ACE054 line");
		static PellaNorMCU Tmp23 = new Func<PellaNorMCU>(delegate { MCU0548M4.CompatibleRectifiers = new List<PellaNorRectifier>() { RectCAR0548TN }; return MCU0548M4;})();
        public static readonly PellaNorMCU MCU0948M4 = new PellaNorMCU(ListProduct, "MCU0948M4", "9413 060 95051", "SOFT 000030 XX", "1U high controller with LCD display", "Monitoring and control unit, 1U high with LCD display, USB and Ethernet port - Captin FA, Captin BW, ACE102FALP and ACE094 lines");
        static PellaNorMCU Tmp24 = new Func<PellaNorMCU>(delegate {MCU0948M4.listOtherHwVersions = new List<PellaNorOtherHwVersion>() { new PellaNorOtherHwVersion("MCU0948M4LP", "9413 060 95081", "Low profile controller (1/2U high)", "Low profile monitoring and control unit, 0.5U high, USB and Ethernet port - CAPTIN FA, CAPTIN BW lines") }; return MCU0948M4; })();
		/// <summary>
		/// Each compatibility list holds the same rectifier objects as the fields, so a change made
		/// to a rectifier is seen through every MCU that lists it.
		/// </summary>
		static PellaNorMCU Tmp25 = new Func<PellaNorMCU>(delegate { MCU0948M4.CompatibleRectifiers = new List<PellaNorRectifier>() { RectCAR0948TN, RectCAR0948TN3A, RectCAR1048TN1A, RectCAR1048TN2A };  return MCU0948M4; })();
        public static readonly PellaNorMCU MCU1848M3 = new PellaNorMCU(ListProduct, "MCU1848M3", "9413 061 85041", "SOFT 000066 XX", "Controller without LCD display", "Monitoring and control unit with USB and Ethernet port, no LCD display - ACE153 and ACE156 lines");
        static PellaNorMCU Tmp26 = new Func<PellaNorMCU>(delegate { MCU1848M3.listOtherHwVersions = new List<PellaNorOtherHwVersion>() { new PellaNorOtherHwVersion("MCU1848M3D", "9413 061 85051", "Controller with LCD display", "Monitoring and control unit with LCD display, USB and Ethernet port - ACE153 and ACE156 line") }; return MCU1848M3; })();
        static PellaNorMCU Tmp27 = new Func<PellaNorMCU>(delegate { MCU1848M3.CompatibleRectifiers = new List<PellaNorRectifier>() {RectCAR1548, RectCAR1848TN1A, RectCAR1848TN2A }; return MCU1848M3; })();
        public static readonly PellaNorMCU MCU1848M6 = new PellaNorMCU(ListProduct, "MCU1848M6", "9413 061 85001", "SOFT 000033 XX", "Controller without LCD display", "Monitoring and control unit with USB and Ethernet port - ACE186 line");
		/// <summary>
		/// MCU1848M6 lists RectCAR2648TN in addition to the three rectifiers of MCU1848M3.
		/// </summary>
		static PellaNorMCU Tmp28 = new Func<PellaNorMCU>(delegate { MCU1848M6.CompatibleRectifiers = new List<PellaNorRectifier>() { RectCAR1548, RectCAR1848TN1A, RectCAR1848TN2A, RectCAR2648TN };  return MCU1848M6; })();
        /// <summary>
        /// Only one object is built here and the MCU1X6 alias below refers to it, so ListProduct
        /// holds it once.
        /// </summary>
        public static readonly PellaNorMCU MCU_1X6 = new PellaNorMCU(ListProduct, "MCU1X6", "9413 060 10121", "SOFT 000069 XX", "Controller without LCD display", "Monitoring and control unit with USB and Ethernet port - ACE186 and ACE106 (+24V) lines");
        /// <summary>
        /// The same product under the name its callers use.
        /// </summary>
        public static readonly PellaNorMCU MCU1X6 = MCU_1X6;
		/// <summary>
		/// Written through MCU_1X6 and therefore seen equally through MCU1X6, the same object.
		/// </summary>
		static PellaNorMCU Tmp29 = new Func<PellaNorMCU>(delegate { MCU_1X6.CompatibleRectifiers = new List<PellaNorRectifier>() { RectCAR1548, RectCAR1848TN1A, RectCAR1848TN2A, RectCAR2648TN }; return MCU_1X6; })();
        public static readonly PellaNorMCU MCU30110M6 = new PellaNorMCU(ListProduct, "MCU30110M6", "9413 063 07011", "SOFT 000040 XX", "Controller without LCD display (6x3kW - 110V)", "Monitoring and control unit with USB and Ethernet port - ACE306 (+110V & +125V) line");
		static PellaNorMCU Tmp30 = new Func<PellaNorMCU>(delegate { MCU30110M6.CompatibleRectifiers = new List<PellaNorRectifier>() { RectCAR30110TP, RectCAR30125TP }; return MCU30110M6; })();
        /// <summary>
        /// No Tmp field sets CompatibleRectifiers for MCU0948Dw, for the MCU entries after MCU1X6M3
        /// or for the ones near the end of the class; PellaNorMCU declares that field with no
        /// initializer.
        /// </summary>
        public static readonly PellaNorMCU MCU0948Dw = new PellaNorMCU(ListProduct, "MCU0948DW", "9413 000 XXXXX", "SOFT 000076 XX", "MCU for rack 2x850W -54V", "");
		public static readonly PellaNorMCU MCU_1X6M3 = new PellaNorMCU(ListProduct, "MCU1X6M3", "9413 061 85051", "SOFT 000082 XX", "MCU for rack 3x1800W", "");
		/// <summary>
		/// The same product under the name its callers use.
		/// </summary>
		public static readonly PellaNorMCU MCU1X6M3 = MCU_1X6M3;
		/// <summary>
		/// As with Tmp29, the list is set on MCU_1X6M3 and read equally through its alias MCU1X6M3.
		/// </summary>
		static PellaNorMCU Tmp31 = new Func<PellaNorMCU>(delegate { MCU_1X6M3.CompatibleRectifiers = new List<PellaNorRectifier>() { RectCAR1548, RectCAR1848TN1A, RectCAR1848TN2A, RectCAR2648TN }; return MCU_1X6M3; })();
        public static readonly PellaNorMCU MCU3048M6 = new PellaNorMCU(ListProduct, "MCU3048M6", "9413 063 05001", "SOFT 000070 XX", "MCU3048M6", "");
        public static readonly PellaNorMCU MCU3096 = new PellaNorMCU(ListProduct, "MCU3096M6", "9413 063 07041", "SOFT 000091 XX", "MCU for rack 6x3000W +96V", "");
        public static readonly PellaNorMCU MCU30125 = new PellaNorMCU(ListProduct, "MCU30125M6", "9413 000 XXXX", "SOFT 000057 XX", "MCU for rack 6x3000W +125V", "");
        public static readonly PellaNorMCU MCU0024 = new PellaNorMCU(ListProduct, "MCU0024", "9413 000 XXXX", "SOFT 000042 XX", "MCU for rack 6x1500W +24V", "");
        #endregion

        /// <summary>
        /// Static constructor, runs after all product declarations
        /// </summary>
        static PellaNors()
        {
            // This body runs after every static field initializer of the class, including those
            // declared after the methods below, so the typed lists see every product.
            UpdateTypedList();
        }

        #region UpdateTypedList

        /// <summary>
        /// Update embedded typed lists
        /// </summary>
        private static void UpdateTypedList()
        {
            // Clearing first keeps a repeated call from adding each product twice.
            ListProductMCU.Clear();
            ListProductRectifier.Clear();

            // Walks ListProduct in declaration order, so both typed lists keep that order, and
            // that order decides which of two matching products the software-code lookups return.
            foreach (PellaNor product in ListProduct)
            {
                // test MCU
                PellaNorMCU asMCU = product as PellaNorMCU;

                // The MCU test comes first and the rectifier test sits in the else branch, so an
                // object is added to at most one typed list; anything else, such as a plain Sys or
                // T2S entry, is skipped.
                if(asMCU !=null)
                {
                    // Add to list
                    ListProductMCU.Add(asMCU);
                }
                else
                {
                    // test rectifier
                    PellaNorRectifier asRect = product as PellaNorRectifier;

                    if(asRect != null)
                    {
                        // Add to list
                        ListProductRectifier.Add(asRect);
                    }
                }
            }
        }

        #endregion

        #region GetProduct
        /// <summary>
        /// Get PellaNor by checking its name embeded in the given Text
        /// </summary>
        /// <param name="name">Full name should be contained within this name</param>
        /// <returns>Found PellaNor or null</returns>
        public static PellaNor GetProductFromNameContains(string name)
        {
            // A null name throws on EndsWith. The test is a suffix match on a file name: a name
            // ending in "manual_X.xml" matches the product whose NameWithUnderScore is X, the form
            // of the links the Hmtl methods build.
            foreach (PellaNor product in ListProduct)
            {
                // Test
                if (name.EndsWith(product.NameWithUnderScore + ".xml"))
                {
                    // The first match in declaration order is returned, so a product whose
                    // NameWithUnderScore is a suffix of another's, as B is of AB, also matches
                    // "AB.xml" and wins if declared first.
                    return product;
                }
            }

            // Reached only when no product matches, so callers must check for null.
            return null;
        }

        /// <summary>
        /// Get MCU PellaNor by checking its software code
        /// </summary>
        /// <param name="code">Software code to check</param>
        /// <returns>Found Alpha MCU Product or null</returns>
        public static PellaNorMCU GetMCUProductFromSoftwareCode(string code)
        {
            // Only MCU entries are searched, first match wins, and the matching rule itself
            // belongs to SoftwareIsMatching.
            foreach (PellaNorMCU product in ListProductMCU)
            {
                // Test
                if (product.SoftwareIsMatching(code))
                {
                    return product;
                }
            }

            return null;
        }

        /// <summary>
        /// Get rectifier PellaNor by checking its software code
        /// </summary>
        /// <param name="code">Software code to check</param>
        /// <returns>Found rectifier product or null</returns>
        public static PellaNorRectifier GetRectifierProductFromSoftwareCode(string code)
        {
            // Searches rectifiers only, in declaration order, as GetMCUProductFromSoftwareCode does
            // for the MCUs.
            foreach (PellaNorRectifier product in ListProductRectifier)
            {
                if (product.SoftwareIsMatching(code))
                {
                    return product;
                }
            }

            // Also null when the code matches only an MCU or a plain product, since those are not
            // in ListProductRectifier.
            return null;
        }
        #endregion

		/// <summary>
		/// Builds an HTML table with one row per product in ListProduct order: name, short
		/// description and a link to manual_NameWithUnderScore.xml, the pattern
		/// GetProductFromNameContains resolves back to that product.
		/// </summary>
		public static StringBuilder HmtlListOfTableEntries()
		{
			StringBuilder sb = new StringBuilder("<br/><table class=\"centered-table\">");

			foreach (PellaNor pellaNor in ListProduct)
			{
				sb.Append("<tr>");
				sb.Append("<td class=\"line_name\">" + pellaNor.Name + "</td>");
				sb.Append("<td class=\"cell_left\">" + pellaNor.ShortDescription + "</td>");
				sb.Append("<td class=\"cell_left\"><a href=\"manual_" + pellaNor.NameWithUnderScore + ".xml\" TARGET=\"_blank\">View Tables</a></td>");
				sb.Append("</tr>");
			}

			sb.Append("</table>");

			// Wraps the table in a titled block; sb is passed by ref, so the builder returned is
			// whatever that call leaves in sb.
			WebSrv.Content.HtmlGenerator.IncludeInHtmlBlock(ref sb, "Table Entries User Guide", 1, "user_guide");

			return sb;
		}

		/// <summary>
		/// The same rows as HmtlListOfTableEntries, for the pages of the second web interface: a
		/// bootstrap table in a collapsible panel.
		/// </summary>
		public static StringBuilder HmtlListOfTableEntriesV2()
		{
			// The same three cells per row as HmtlListOfTableEntries, with bootstrap classes and
			// without the leading line break.
			StringBuilder sb = new StringBuilder("<table class=\"table table-striped table-condensed table-responsive\"><tbody>");

			foreach (PellaNor pellaNor in ListProduct)
			{
				sb.Append("<tr>");
				sb.Append("<td>" + pellaNor.Name + "</td>");
				sb.Append("<td>" + pellaNor.ShortDescription + "</td>");
				sb.Append("<td><a href=\"manual_" + pellaNor.NameWithUnderScore + ".xml\" TARGET=\"_blank\">View Tables</a></td>");
				sb.Append("</tr>");
			}

			sb.Append("</tbody></table>");

			// Unlike the first wrapper, the V2 one takes only a title and a block id.
			WebSrv.Content.HtmlV2.HtmlV2Generic.IncludeInHtmlBlock(ref sb, "Table Entries User Guide", "user_guide");

			return sb;
		}

		/// <summary>
		/// Lists every model in RectifierModel.ListOfRectifierModels rather than the products here,
		/// so a model no product refers to still appears.
		/// </summary>
		public static StringBuilder HmtlRectifierEfficiencies()
		{
			StringBuilder sb = new StringBuilder("<br/><table class=\"centered-table\">");

			foreach (RectifierModel rectModel in RectifierModel.ListOfRectifierModels.Values)
			{
				sb.Append("<tr>");
				sb.Append("<td class=\"line_name\">" + rectModel.Name + "</td>");
				sb.Append("<td class=\"cell_left\">" + rectModel.NominalPower + "</td>");
				// The link passes the model name and a fixed RectPresent value as query parameters
				// to the efficiency page.
				sb.Append("<td class=\"cell_left\"><a href=\"efficiency_analysis.html?RectModel=" + rectModel.Name + "&RectPresent=4\" TARGET=\"_blank\">View Efficiency Model</a></td>");
				sb.Append("</tr>");
			}

			sb.Append("</table>");

			WebSrv.Content.HtmlGenerator.IncludeInHtmlBlock(ref sb, "Rectifier Efficiency Models", 1, "rect_eff");

			return sb;
		}


        /// <summary>
        /// CSV without a header, with columns type;name;short description;long
        /// description;hardware;software and each line ended by CRLF. GetAllProductInfoCsv below
        /// differs only in letter case but returns a string, adds a header, orders its columns
        /// differently and trims the hardware reference.
        /// </summary>
        public static StringBuilder GetAllProductInfoCSV()
        {
            StringBuilder sb = new StringBuilder("");

            foreach(PellaNor product in ListProduct)
            {
                // Build one line
                sb.Append(product.MyProductType + ";" + product.Name + ";" + product.ShortDescription + ";" + product.LongDescription + ";" + product.HardwareReference + ";" + product.SoftwareReference);
                sb.Append("\r\n");
            }

            // Returns the builder itself, which is empty when ListProduct is empty.
            return sb;
        }

        #region Products the nodes name
        // Named by the nodes and emulated nodes; no file gives their references or descriptions, so
        // they stay empty as the T2S entries (name = field name, type = what their callers imply).
        public static readonly PellaNorMCU MCU300Vdc = new PellaNorMCU(ListProduct, "MCU300Vdc", "", "", "", "");
        /// <summary>
        /// Although declared after the methods, these initializers still run before the static
        /// constructor body, so the MCU and rectifier entries here reach the typed lists.
        /// </summary>
        public static readonly PellaNorMCU MCU0348M4NG = new PellaNorMCU(ListProduct, "MCU0348M4NG", "", "", "", "");
        public static readonly PellaNorMCU MCU0948M4NG = new PellaNorMCU(ListProduct, "MCU0948M4NG", "", "", "", "");
        public static readonly PellaNorMCU Adio12Mcu = new PellaNorMCU(ListProduct, "Adio12Mcu", "", "", "", "");
        /// <summary>
        /// PellaNorMCURPFS joins ListProductMCU only if that class derives from PellaNorMCU; like
        /// PellaNorMCU, its constructor takes no ProductType.
        /// </summary>
        public static readonly PellaNorMCURPFS MCUSP0173 = new PellaNorMCURPFS(ListProduct, "MCUSP0173", "", "", "", "");
        public static readonly PellaNorRectifier RectCXRF48350W = new PellaNorRectifier(ListProduct, PellaNor.ProductType.Rectifier, "RectCXRF48350W", "", "", "", "");
        public static readonly PellaNorRectifier RectCAR30300TP = new PellaNorRectifier(ListProduct, PellaNor.ProductType.Rectifier, "RectCAR30300TP", "", "", "", "");
        public static readonly PellaNorRectifier RectECOR1048TN = new PellaNorRectifier(ListProduct, PellaNor.ProductType.Rectifier, "RectECOR1048TN", "", "", "", "");
        public static readonly PellaNorRectifier RectPMM0824FP02 = new PellaNorRectifier(ListProduct, PellaNor.ProductType.Rectifier, "RectPMM0824FP02", "", "", "", "");
        public static readonly PellaNor SysCdm = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "SysCdm", "", "", "", "");
        public static readonly PellaNor AdioSp0151 = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "AdioSp0151", "", "", "", "");
        public static readonly PellaNor AdioSp015501 = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "AdioSp015501", "", "", "", "");
        public static readonly PellaNor AdioSp015502 = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "AdioSp015502", "", "", "", "");
        public static readonly PellaNor Adio12 = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "Adio12", "", "", "", "");
        public static readonly PellaNor Adio13 = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "Adio13", "", "", "", "");
        public static readonly PellaNor AdioDin17 = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "AdioDin17", "", "", "", "");
        public static readonly PellaNor AdioBattSym = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "AdioBattSym", "", "", "", "");
        public static readonly PellaNor AdioFosc = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "AdioFosc", "", "", "", "");
        public static readonly PellaNor AdioFoscV0 = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "AdioFoscV0", "", "", "", "");
        public static readonly PellaNor AdioFoscV1 = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "AdioFoscV1", "", "", "", "");
        public static readonly PellaNor AdioFoscV2 = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "AdioFoscV2", "", "", "", "");
        public static readonly PellaNor Dis3001O4Fb1B = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "Dis3001O4Fb1B", "", "", "", "");
        public static readonly PellaNorMCU MCU0X48 = new PellaNorMCU(ListProduct, "MCU0X48", "", "", "", "");
        /// <summary>
        /// Its name differs from Dis3001O4Fb1B only in letter case, yet the two are separate
        /// objects, each listed in ListProduct.
        /// </summary>
        public static readonly PellaNor DIS3001O4FB1B = new PellaNor(ListProduct, PellaNor.ProductType.Sys, "DIS3001O4FB1B", "", "", "", "");
        #endregion

        /// <summary>
        /// The products as a CSV table (alpha_products.csv): one line each, in the order they are
        /// listed, with its type, name, hardware and software references and descriptions.
        /// </summary>
        public static string GetAllProductInfoCsv()
        {
            // The header names the columns in the order each line below writes them.
            var csv = new StringBuilder("Type;Name;HardwareReference;SoftwareReference;ShortDescription;LongDescription\r\n");
            foreach (PellaNor product in ListProduct)
            {
                // If HardwareReference returns the constructor argument, Trim turns Sam0948's "
                // 9413 060 95131" into "9413 060 95131"; every other field is written as it is.
                csv.Append(product.MyProductType + ";" + product.Name + ";" + product.HardwareReference.Trim() + ";" + product.SoftwareReference + ";" +
                           product.ShortDescription + ";" + product.LongDescription + "\r\n");
            }
            // With no products, the result is the header line alone.
            return csv.ToString();
        }
    }
}
