using System.Collections.Generic;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;

namespace ZalmeMex.Features.IoMgr
{
    /// <summary>
    /// Configurable entry that binds one physical I/O entry to at most one mode chosen from the
    /// mapping dictionary. The selection is stored as a string so it can be set before the modes
    /// exist.
    /// </summary>
    public abstract class EntIoMode<T> : IEntryString, IEntryW, IEntry, IListOfChoice, IOnChange where T : IEntry
    {
        private CollectionOfIoMode<T> MappingDictionary;
        public T Entry;
        public string SelectedIoModeString = "";

        public DelOnChange OnChange { get; set; }
        public IoModeLk<T> SelectedIoMode { get; set; }
        public EEntState EntState => EEntState.Valid;

        protected EntIoMode(CollectionOfIoMode<T> mappingDictionary, DelOnChange onchange)
        {
            MappingDictionary = mappingDictionary;
            OnChange = onchange;
        }

        private void Link(IoModeLk<T> entry)
        {
            SelectedIoMode = entry;
            SelectedIoMode.EntIoMode = this;
        }

        /// <summary>
        /// Called from the mode side when another entry takes the mode over. The selection falls
        /// back to "Custom".
        /// </summary>
        public void Unlink()
        {
            SelectedIoModeString = "Custom";
            SelectedIoMode = null;
        }

        /// <summary>
        ///     Remember : device are configured before initCompas :
        ///     - Thus configuration tool could set the ioMode directly at that time. It cannot be link
        /// </summary>
        public void TryToLinkIfNot()
        {
            //If we have a configured value, try to link it (for config set test)
            if (!string.IsNullOrEmpty(SelectedIoModeString)
                && SelectedIoModeString != "Custom"
                && SelectedIoMode == null
               )
                SetFromString(SelectedIoModeString);

            //If we have a configured and linked value, but it has to be removed (for config remove)
            else if (SelectedIoMode != null)
                if (SelectedIoMode.Equ != null)
                    if (SelectedIoMode.Equ.MustBeRemoved == true)
                        SelectedIoMode = null;
        }

        /// <summary>
        /// An unknown value still stores the string and leaves the entry unlinked. Any exception is
        /// reported as BadArgument rather than thrown.
        /// </summary>
        public SetValueCode SetFromString(string value)
        {
            try
            {
                IoModeLk<T> ioMode = null;
                if (MappingDictionary.ContainsKey(value)) ioMode = MappingDictionary[value];

                //We free the ioMode we want to set before unlink our old ioMode
                if (ioMode != null && ioMode.IsLinked == true) ioMode.Unlink();

                //We free our old ioMode before link to the new
                if (SelectedIoMode != null) SelectedIoMode.Unlink();

                SelectedIoMode = ioMode;
                SelectedIoModeString = value;
                // Linking sets the mode's back-reference, which is what IsLinked tests.
                if (SelectedIoMode != null) Link(SelectedIoMode);

                if (OnChange != null) OnChange();
                return SetValueCode.Ok;
            }
            catch
            {
                return SetValueCode.BadArgument;
            }
        }

        public List<string> ListOfChoices => MappingDictionary.GetListOfKeys();

        public string ValueString => SelectedIoModeString;

        public object Obj => SelectedIoModeString;

        public string Value => SelectedIoModeString;
    }
}
