/*
 * Registers the interpreter's elementary data types and sends value access to them by type. The
 * static constructor builds one instance per type, and each instance adds itself to
 * ListOfSTDataType. GetDataTypeOfType then finds a type by its exact tag, and Get, Set and
 * CreateOrGet forward to the three functions stored at construction. Each of those functions calls
 * CreateOrGetFromSTFunctionBlockVariables on the class named like the tag, with the function
 * block, variable name and sense, so values cross this class as strings.
 */
using System.Collections.Generic;
using ZalmeMex.Elements;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    /// <summary>
    /// An elementary data type of the interpreter (BOOL, UINT, REAL...): its tag, its size and the
    /// functions that get, set and create a variable of that type in a function block.
    /// </summary>
    public class STDataType
    {
        /// <summary>
        /// The word that names the type in program text. It is matched case-sensitively, so "bool"
        /// finds no type.
        /// </summary>
        public readonly string TagName;
        /// <summary>
        /// Sizes given at registration: 1 for BOOL, BYTE and SINT; 2 for WORD and UINT; 4 for
        /// DWORD, UDINT, REAL, TIME and DATE; 8 for LWORD, ULINT and LREAL.
        /// </summary>
        public readonly int MemorySizeInBytes;

        /// <summary>
        /// The three functions fixed at construction; Get, Set and CreateOrGet only forward to
        /// them.
        /// </summary>
        private readonly MyGetDelegate _get;
        private readonly MySetDelegate _set;
        private readonly MyCreateOrGetDelegate _createOrGet;

        /// <summary>
        /// Every registered type in registration order. It is set by the static constructor, not by
        /// an initializer, before any type is built.
        /// </summary>
        public static List<STDataType> ListOfSTDataType;
        /// <summary>
        /// Cache behind TagNames; null until the first read.
        /// </summary>
        private static List<string> _tagNames;

        /// <summary>
        /// One field per registered type, each set by the static constructor.
        /// </summary>
        public static STDataType TypeBool;
        public static STDataType TypeByte;
        public static STDataType TypeWord;
        public static STDataType TypeDword;
        public static STDataType TypeLword;
        public static STDataType TypeSint;
        public static STDataType TypeUint;
        public static STDataType TypeUdint;
        public static STDataType TypeUlint;
        public static STDataType TypeReal;
        public static STDataType TypeLreal;
        public static STDataType TypeTime;
        public static STDataType TypeDate;

        /// <summary>
        /// Returns the variable's value as text.
        /// </summary>
        public delegate string MyGetDelegate(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense);

        /// <summary>
        /// Takes the new value as text and returns the outcome code of the set.
        /// </summary>
        public delegate SomeEnum.SetValueCode MySetDelegate(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense, string astring);

        public delegate STVariable MyCreateOrGetDelegate(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense);

        /// <summary>
        /// When listOfSTDataType is null, the type is built but not registered, so
        /// GetDataTypeOfType and TagNames never see it.
        /// </summary>
        public STDataType(List<STDataType> listOfSTDataType, string name, int memorySizeInBytes, MyGetDelegate gd, MySetDelegate sd, MyCreateOrGetDelegate cgd)
        {
            TagName = name;
            MemorySizeInBytes = memorySizeInBytes;
            _get = gd;
            _set = sd;
            _createOrGet = cgd;
            if (listOfSTDataType != null)
                listOfSTDataType.Add(this);
        }

        /// <summary>
        /// Built once on the first read and then returned as is. A type registered afterwards is
        /// found by GetDataTypeOfType but does not appear here.
        /// </summary>
        public static List<string> TagNames
        {
            get
            {
                if (_tagNames == null)
                {
                    _tagNames = new List<string>();
                    foreach (var dataType in ListOfSTDataType)
                        _tagNames.Add(dataType.TagName);
                }
                return _tagNames;
            }
        }

        /// <summary>
        /// Linear search in registration order; the first type with the exact tag wins. Null means
        /// the word is not a data type, which is how STIdentifier tells names from types.
        /// </summary>
        public static STDataType GetDataTypeOfType(string tag)
        {
            foreach (var dataType in ListOfSTDataType)
            {
                if (dataType.TagName == tag)
                    return dataType;
            }
            return null;
        }

        /// <summary>
        /// The list is made before the types, because each constructor adds itself to it.
        /// </summary>
        static STDataType()
        {
            ListOfSTDataType = new List<STDataType>();
            // Each lambda looks the variable up again on every call, so Get and Set go through the
            // same CreateOrGetFromSTFunctionBlockVariables call as CreateOrGet.
            TypeBool = new STDataType(ListOfSTDataType, "BOOL", 1,
                (fb, name, sense) => BOOL.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Get(),
                (fb, name, sense, value) => BOOL.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Set(value),
                (fb, name, sense) => BOOL.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense));
            TypeByte = new STDataType(ListOfSTDataType, "BYTE", 1,
                (fb, name, sense) => BYTE.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Get(),
                (fb, name, sense, value) => BYTE.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Set(value),
                (fb, name, sense) => BYTE.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense));
            TypeWord = new STDataType(ListOfSTDataType, "WORD", 2,
                (fb, name, sense) => WORD.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Get(),
                (fb, name, sense, value) => WORD.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Set(value),
                (fb, name, sense) => WORD.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense));
            TypeDword = new STDataType(ListOfSTDataType, "DWORD", 4,
                (fb, name, sense) => DWORD.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Get(),
                (fb, name, sense, value) => DWORD.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Set(value),
                (fb, name, sense) => DWORD.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense));
            TypeLword = new STDataType(ListOfSTDataType, "LWORD", 8,
                (fb, name, sense) => LWORD.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Get(),
                (fb, name, sense, value) => LWORD.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Set(value),
                (fb, name, sense) => LWORD.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense));
            TypeSint = new STDataType(ListOfSTDataType, "SINT", 1,
                (fb, name, sense) => SINT.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Get(),
                (fb, name, sense, value) => SINT.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Set(value),
                (fb, name, sense) => SINT.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense));
            TypeUint = new STDataType(ListOfSTDataType, "UINT", 2,
                (fb, name, sense) => UINT.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Get(),
                (fb, name, sense, value) => UINT.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Set(value),
                (fb, name, sense) => UINT.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense));
            TypeUdint = new STDataType(ListOfSTDataType, "UDINT", 4,
                (fb, name, sense) => UDINT.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Get(),
                (fb, name, sense, value) => UDINT.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Set(value),
                (fb, name, sense) => UDINT.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense));
            TypeUlint = new STDataType(ListOfSTDataType, "ULINT", 8,
                (fb, name, sense) => ULINT.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Get(),
                (fb, name, sense, value) => ULINT.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Set(value),
                (fb, name, sense) => ULINT.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense));
            TypeReal = new STDataType(ListOfSTDataType, "REAL", 4,
                (fb, name, sense) => REAL.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Get(),
                (fb, name, sense, value) => REAL.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Set(value),
                (fb, name, sense) => REAL.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense));
            TypeLreal = new STDataType(ListOfSTDataType, "LREAL", 8,
                (fb, name, sense) => LREAL.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Get(),
                (fb, name, sense, value) => LREAL.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Set(value),
                (fb, name, sense) => LREAL.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense));
            TypeTime = new STDataType(ListOfSTDataType, "TIME", 4,
                (fb, name, sense) => TIME.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Get(),
                (fb, name, sense, value) => TIME.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Set(value),
                (fb, name, sense) => TIME.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense));
            TypeDate = new STDataType(ListOfSTDataType, "DATE", 4,
                (fb, name, sense) => DATE.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Get(),
                (fb, name, sense, value) => DATE.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense).Set(value),
                (fb, name, sense) => DATE.CreateOrGetFromSTFunctionBlockVariables(fb, name, sense));
        }

        /// <summary>
        /// Returns the text that the type's get function gives for that variable.
        /// </summary>
        public string Get(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense)
        {
            return _get(stFunctionBlock, name, sense);
        }

        /// <summary>
        /// The value arrives as text; how it is read, and which code comes back, is decided by the
        /// matching element class.
        /// </summary>
        public SomeEnum.SetValueCode Set(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense, string value)
        {
            return _set(stFunctionBlock, name, sense, value);
        }

        /// <summary>
        /// Returns the variable given by the type's create-or-get function for this block, name and
        /// sense.
        /// </summary>
        public STVariable CreateOrGet(STFunctionBlock linkedFunctionBlock, string name, STEnum.VariableSense sense, STDataType type, STEnum.VariableAccessLevel accessLevel)
        {
            return _createOrGet(linkedFunctionBlock, name, sense);
        }
    }
}
