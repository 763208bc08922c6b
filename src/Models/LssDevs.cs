using System.Collections.Generic;

namespace ZalmeMex.Models
{
    /// <summary>
    /// Absolute device infos of all known devices
    /// </summary>
    public static class LssDevs
    {
        public static readonly List<LssDev> List = new List<LssDev>();
        public static LssDev LssCordex = new LssDev("RECT CORDEX 4KW", 0x11B, 0x00003039);
        /// <summary>
        /// LssBcm and LssAdioShuntMuxType share 0x0000303A and differ only in the fourth argument
        /// (11 versus 6), so the third value alone does not tell them apart.
        /// </summary>
        public static LssDev LssBcm = new LssDev("Alpha BCM 2V", 0x11B, 0x0000303A, 11);
        public static LssDev LssT2S = new LssDev("T2S", 0x11B, 0x0000303E);
        public static LssDev LssAdioExtensionType = new LssDev("4R8D/8R8D", 0x11B, 0x0000303C, 26);
        public static LssDev LssConverterCordex = new LssDev("CONV CORDEX 48-24V", 0x11B, 0x0000303D);
        public static LssDev LssAdioShuntMuxType = new LssDev("Shunt Mux", 0x11B, 0x0000303A, 6);
        /// <summary>
        /// Named by the old-stack nodes (NodeLps36, NodeAdioCordex); no file gives their LSS identity, so their
        /// ids stay 0 (an LssDev of vendor 0 matches no node) and they are not in List, which the LSS master scans.
        /// </summary>
        public static LssDev LssConverterLps36 = new LssDev("LPS36", 0, 0);
        public static LssDev LssCordexAdio = new LssDev("ADIO CORDEX", 0, 0);
        /// <summary>
        /// Named by the emulated 1000 W rectifier made with LSS (Features/Emulation/Nodes/EmulatedNode.cs); same as above:
        /// no file gives its LSS identity.
        /// </summary>
        public static LssDev LssLandatraRectifier = new LssDev("LANDATRA RECTIFIER", 0, 0);

        /// <summary>
        /// List holds the devices in the order added here.
        /// </summary>
        static LssDevs()
        {
            List.Add(LssCordex);
            List.Add(LssBcm);
            List.Add(LssT2S);
            List.Add(LssAdioExtensionType);
            List.Add(LssConverterCordex);
            List.Add(LssAdioShuntMuxType);
        }
    }
}
