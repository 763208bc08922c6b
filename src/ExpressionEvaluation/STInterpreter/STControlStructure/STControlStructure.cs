/*
 * Describes typed values for the structured-text interpreter. Each instance holds a tag name, a
 * size in bytes and three delegates for get, set and create-or-get, and the instance methods just
 * forward to them. When a list is given, the constructor appends the instance to it, which is how
 * the static ListOfSTDataType fills. The static constructor registers SINT there. TagNames and
 * GetDataTypeOfType read that list.
 */
using System.Collections.Generic;
using ZalmeMex.Elements;
using STControlStructureListType = System.Collections.Generic.List<ZalmeMex.ExpressionEvaluation.STInterpreter.STControlStructure.STControlStructure>;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter.STControlStructure
{
    public class STControlStructure
    {
        public readonly string TagName;
        public readonly int MemorySizeInBytes;

        private readonly MyGetDelegate _get;
        private readonly MySetDelegate _set;
        private readonly MyCreateOrGetDelegate _createOrGet;
        // STDataType

        public static List<STDataType> ListOfSTDataType;
        /// <summary>
        /// Filled once, on the first TagNames read; types added to ListOfSTDataType after that do
        /// not appear in it.
        /// </summary>
        private static List<string> _tagNames;
        public static STDataType TypeSint;

        public delegate string MyGetDelegate(
            STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense);

        public delegate SomeEnum.SetValueCode MySetDelegate(
            STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense, string astring);

        public delegate STVariable MyCreateOrGetDelegate(
            STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense);

        public STControlStructure(
            STControlStructureListType listOfControlStructure,
            string name,
            int memorySizeInBytes,
            MyGetDelegate gd,
            MySetDelegate sd,
            MyCreateOrGetDelegate cgd
            )
        {
            TagName = name;
            MemorySizeInBytes = memorySizeInBytes;

            _get = gd;
            _set = sd;
            _createOrGet = cgd;

            // A null list creates an instance that is not registered anywhere.
            if (listOfControlStructure != null)
            {
                listOfControlStructure.Add(this);
            }
        }

        public static List<string> TagNames
        {
            get
            {
                if (_tagNames == null)
                {
                    _tagNames = new List<string>();
                    foreach (var dataType in ListOfSTDataType)
                    {
                        _tagNames.Add(dataType.TagName);
                    }
                }

                return _tagNames;
            }
        }

        /// <summary>
        /// Linear search with an exact, case-sensitive match. The first match wins if tags repeat,
        /// and null is returned when nothing matches.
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
        /// Runs before any static member is first used, so SINT is already in ListOfSTDataType when
        /// TagNames or GetDataTypeOfType read it.
        /// </summary>
        static STControlStructure()
        {
            ListOfSTDataType = new List<STDataType>();
            _tagNames = null;

            // All three SINT delegates go through SINT.CreateOrGetFromSTFunctionBlockVariables.
            // Get and set therefore act on the variable found, or created, in the function block
            // by name and sense.
            TypeSint = new STDataType(
                ListOfSTDataType,
                "SINT",
                1,
                (stFunctionBlock, name, sense) => SINT.CreateOrGetFromSTFunctionBlockVariables(stFunctionBlock, name, sense).Get(),
                (stFunctionBlock, name, sense, value) =>
                    SINT.CreateOrGetFromSTFunctionBlockVariables(stFunctionBlock, name, sense).Set(value),
                (stFunctionBlock, name, sense) => SINT.CreateOrGetFromSTFunctionBlockVariables(stFunctionBlock, name, sense));

        }

        public string Get(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense)
        {
            return _get(stFunctionBlock, name, sense);
        }

        public SomeEnum.SetValueCode Set(
            STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense, string value)
        {
            return _set(stFunctionBlock, name, sense, value);
        }

        public STVariable CreateOrGet(
            STFunctionBlock linkedFunctionBlock, string name, STEnum.VariableSense sense, STDataType type, STEnum.VariableAccessLevel accessLevel)
        {
            // Only the block, name and sense reach the delegate.
            return _createOrGet(linkedFunctionBlock, name, sense);
        }
    }
}
