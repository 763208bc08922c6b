using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Models
{
    /// <summary>
    /// Rectifier model a DC system calculates with (smart rectifier mode, losses, power and
    /// current limits), written from its callers (EquipmentProxy/ProxyDcSystemCar*, ProxyRectifierCar,
    /// Models/PellaNors, WebSrv/Content/HtmlGenerator and XmlGenerator) with only the members they use.
    /// The nominal powers are those the catalogue (PellaNors) and the DC system models
    /// (DcSystemModel.DcSystemNxPower) give. The efficiency curve of each rectifier and its current
    /// limit stand nowhere in the tree: the model holds none, so it reports no loss, keeps every
    /// present rectifier as the optimal number and sets no current cap, and the efficiency page and
    /// chart show what the model has.
    /// </summary>
    public class RectifierModel
    {
        /// <summary>
        /// Every model by name, in the order declared below (the order the callers scan). Must stay
        /// the first field: the models below add themselves to it.
        /// </summary>
        public static readonly Dictionary<string, RectifierModel> ListOfRectifierModels = new Dictionary<string, RectifierModel>();

        public static readonly RectifierModel ECOR0348TN = new RectifierModel("ECOR0348TN", 300f);
        public static readonly RectifierModel CAR0548TN = new RectifierModel("CAR0548TN", 500f);
        public static readonly RectifierModel CAR0948TN = new RectifierModel("CAR0948TN", 850f);
        public static readonly RectifierModel CAR1048TN = new RectifierModel("CAR1048TN", 1000f);
        public static readonly RectifierModel CAR1548TN = new RectifierModel("CAR1548TN", 1500f);
        public static readonly RectifierModel CAR1848TN = new RectifierModel("CAR1848TN", 1800f);
        // The catalogue text of the CAR2648TN repeats the 1800 W one; its DC system model is DcSystem6X2600W.
        public static readonly RectifierModel CAR2648TN = new RectifierModel("CAR2648TN", 2600f);
        // The 24 V rectifier of DcSystem6X1500W24V.
        public static readonly RectifierModel CAR24V = new RectifierModel("CAR24V", 1500f);
        public static readonly RectifierModel CAR_3KW110V = new RectifierModel("CAR_3KW110V", 3000f);
        public static readonly RectifierModel CAR_3KW96V = new RectifierModel("CAR_3KW96V", 3000f);

        public string Name;

        /// <summary>
        /// Watts one rectifier of this model delivers.
        /// </summary>
        public float NominalPower;

        /// <summary>
        /// Amperes one rectifier of this model delivers at most. No figure stands in the tree, so
        /// it sets no cap (positive infinity): the current limit then follows from the power alone.
        /// </summary>
        public float MaxCurrent = float.PositiveInfinity;

        public RectifierModel(string name, float nominalPower)
        {
            Name = name;
            NominalPower = nominalPower;
            ListOfRectifierModels.Add(name, this);
        }

        /// <summary>
        /// Power lost by a system giving outputPower with nbRectFirstGroup rectifiers working
        /// together and nbRectSecondGroup others (the callers pass the optimised rectifiers first).
        /// The loss comes from the efficiency curve, which the model does not hold: 0 (no loss known).
        /// </summary>
        public float GetSystemLossSimple(float outputPower, uint nbRectFirstGroup, uint nbRectSecondGroup)
        {
            return 0.0f;
        }

        /// <summary>
        /// Number of rectifiers that gives the best efficiency for outputPower. Without an
        /// efficiency curve no number is better than another: every present rectifier stays.
        /// </summary>
        public uint GetOptimalNumberOfRect(float outputPower, uint nbRectPresent)
        {
            return nbRectPresent;
        }

        /// <summary>
        /// Model given by the "RectModel" parameter of a request, null when none matches.
        /// </summary>
        private static RectifierModel FromHash(Hashtable hash)
        {
            if (hash == null || hash["RectModel"] == null) return null;
            RectifierModel model;
            ListOfRectifierModels.TryGetValue(hash["RectModel"].ToString(), out model);
            return model;
        }

        /// <summary>
        /// Page efficiency_analysis.html?RectModel=X&amp;RectPresent=N: what the model holds, for N
        /// rectifiers present. The page has no script part; no efficiency curve is held, so the page
        /// says so instead of drawing one.
        /// </summary>
        public static void AppendAdvancedHtml(ref StringBuilder html, bool javascript, Hashtable hash)
        {
            RectifierModel model = FromHash(hash);
            var sb = new StringBuilder("<br/><table class=\"centered-table\">");
            if (model == null)
            {
                sb.Append("<tr><td class=\"line_name\">Unknown rectifier model</td></tr>");
            }
            else
            {
                uint present = 0;
                if (hash["RectPresent"] != null) UInt32.TryParse(hash["RectPresent"].ToString(), out present);
                sb.Append("<tr><td class=\"line_name\">Rectifier Model</td><td class=\"cell_left\">" + model.Name + "</td></tr>");
                sb.Append("<tr><td class=\"line_name\">Nominal Power (W)</td><td class=\"cell_left\">" + model.NominalPower.ToString(CompasStaticVars.TheNumberFormat) + "</td></tr>");
                sb.Append("<tr><td class=\"line_name\">Rectifiers Present</td><td class=\"cell_left\">" + present.ToString(CompasStaticVars.TheNumberFormat) + "</td></tr>");
                sb.Append("<tr><td class=\"line_name\">System Nominal Power (W)</td><td class=\"cell_left\">" + (present * model.NominalPower).ToString(CompasStaticVars.TheNumberFormat) + "</td></tr>");
                sb.Append("<tr><td class=\"line_name\">Efficiency Model</td><td class=\"cell_left\">No efficiency curve is held for this model</td></tr>");
            }
            sb.Append("</table>");
            WebSrv.Content.HtmlGenerator.IncludeInHtmlBlock(ref sb, "Rectifier Efficiency Analysis", 1, "rect_eff_analysis");
            html.Append(sb);
        }

        /// <summary>
        /// chart_efficiency.xml: the efficiency chart of the model of the request. A chart needs
        /// the efficiency curve, which no model holds, so the document holds only the XML
        /// declaration, as XmlGenerator.BuildXMLforChart answers a series of fewer than two values.
        /// </summary>
        public static XmlDocument BuildXMLforChart(Hashtable hash, string lang)
        {
            var mydoc = new XmlDocument();
            XmlDeclaration xmldecl = mydoc.CreateXmlDeclaration("1.0", null, null);
            xmldecl.Encoding = "UTF-8";
            mydoc.AppendChild(xmldecl);
            return mydoc;
        }
    }
}
