/*
 * Holds the Syneno texts as static readonly StrPtr fields, each built once through StrPtr.New.
 * Each generator text has a load text with the same wording and the same slot position. Adding one
 * side without the other leaves the two sets unmatched.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
    /// <summary>
    /// Texts of the Syneno specific equipment: power generators and loads. Texts whose field names end in X carry a
    /// "{0}" slot for an index.
    /// </summary>
    public static class CStrSpecSyneno
    {
        public readonly static StrPtr Ean = StrPtr.New("Ean");
        public readonly static StrPtr EanConsumer = StrPtr.New("Ean Consumer");
        /// <summary>
        /// The plan-in-use texts put the slot at the end, while the per-item power texts put it
        /// right after Generator or Load. For example, with index 2, "Load {0} Max Power" reads
        /// "Load 2 Max Power".
        /// </summary>
        public readonly static StrPtr GeneratorPlanInUseX = StrPtr.New("Generator Plan In Use {0}");
        public readonly static StrPtr GeneratorXDefaultPower = StrPtr.New("Generator {0} Default Power");
        public readonly static StrPtr GeneratorXMaxPower = StrPtr.New("Generator {0} Max Power");
        public readonly static StrPtr GeneratorXPower = StrPtr.New("Generator {0} Power");
        public readonly static StrPtr GeneratorXPowerEquation = StrPtr.New("Generator {0} Power Equation");
        public readonly static StrPtr GeneratorXRequestedPower = StrPtr.New("Generator {0} Requested Power");
        public readonly static StrPtr LoadPlanInUseX = StrPtr.New("Load Plan In Use {0}");
        public readonly static StrPtr LoadXDefaultPower = StrPtr.New("Load {0} Default Power");
        public readonly static StrPtr LoadXMaxPower = StrPtr.New("Load {0} Max Power");
        public readonly static StrPtr LoadXPower = StrPtr.New("Load {0} Power");
        public readonly static StrPtr LoadXPowerEquation = StrPtr.New("Load {0} Power Equation");
        public readonly static StrPtr LoadXRequestedPower = StrPtr.New("Load {0} Requested Power");
        /// <summary>
        /// PowerGeneratorX and PowerLoadX name one item by its index. PowerGenerators and
        /// PowerLoads have no slot and name the group.
        /// </summary>
        public readonly static StrPtr PowerGeneratorX = StrPtr.New("Power Generator {0}");
        public readonly static StrPtr PowerGenerators = StrPtr.New("Power Generators");
        public readonly static StrPtr PowerLoadX = StrPtr.New("Power Load {0}");
        public readonly static StrPtr PowerLoads = StrPtr.New("Power Loads");
        /// <summary>
        /// Its text spells out the field name, slot included.
        /// </summary>
        public readonly static StrPtr UnitXStrPtr = StrPtr.New("Unit {0} Str Ptr");
    }
}
