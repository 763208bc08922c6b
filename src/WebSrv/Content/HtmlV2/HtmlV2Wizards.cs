using System;
using System.Collections.Generic;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.WebSrv.Content.HtmlV2
{
    /// <summary>
    /// The wizards of the HtmlV2 pages. Callers write `HtmlV2Wizards.WizardInfo`, or
    /// `using static ZalmeMex.WebSrv.Content.HtmlV2.HtmlV2Wizards;` and `WizardInfo`.
    /// </summary>
    public static class HtmlV2Wizards
    {
        /// <summary>
        /// The wizards an element can offer beside its value (element.Wizard): a page that helps to
        /// write the value, opened by HtmlV2Generic.InputModifyGroupWithWizard / WizardButton.
        /// </summary>
        public enum WizardPages
        {
            CronRuleWizard,
            PeukertCalculation,
            RecordInfo,
            PasswordInfo,
            GalrotecRefStoreWizard,
            TimeWizard
        }

        /// <summary>
        /// What a wizard shows whatever the element: its title and the caption of its button (null:
        /// the button reads "Wizard").
        /// </summary>
        public class WizardBaseInfo
        {
            public readonly WizardPages Page;
            public readonly IStrPtr Title;
            public readonly IStrPtr ButtonTitle;

            public WizardBaseInfo(WizardPages page, IStrPtr title, IStrPtr buttonTitle)
            {
                Page = page;
                Title = title;
                ButtonTitle = buttonTitle;
            }
        }

        /// <summary>
        /// The wizard of one element: which wizard, and the parameters it is opened with (the element's
        /// path, its value ...), given as text or computed when the link is made.
        /// </summary>
        public class WizardInfo
        {
            private static readonly Dictionary<WizardPages, WizardBaseInfo> BaseInfos = new Dictionary<WizardPages, WizardBaseInfo>
            {
                { WizardPages.CronRuleWizard, new WizardBaseInfo(WizardPages.CronRuleWizard, StrPtr.New("Cron Rule Wizard"), null) },
                { WizardPages.PeukertCalculation, new WizardBaseInfo(WizardPages.PeukertCalculation, StrPtr.New("Peukert Calculation"), StrPtr.New("Calculate")) },
                { WizardPages.RecordInfo, new WizardBaseInfo(WizardPages.RecordInfo, StrPtr.New("Record Configuration"), null) },
                { WizardPages.PasswordInfo, new WizardBaseInfo(WizardPages.PasswordInfo, StrPtr.New("Password"), StrPtr.New("Info")) },
                { WizardPages.GalrotecRefStoreWizard, new WizardBaseInfo(WizardPages.GalrotecRefStoreWizard, StrPtr.New("Store Reference"), null) },
                { WizardPages.TimeWizard, new WizardBaseInfo(WizardPages.TimeWizard, StrPtr.New("Date and Time"), null) },
            };

            private readonly Func<string> _parameters;

            public readonly WizardBaseInfo BaseInfo;

            public WizardInfo(WizardPages page, string parameters)
                : this(page, () => parameters)
            {
            }

            public WizardInfo(WizardPages page, Func<string> parameters)
            {
                BaseInfo = BaseInfos[page];
                _parameters = parameters;
            }

            /// <summary>
            /// The address of the wizard with its parameters, e.g. wizard.html?wizard=CronRuleWizard&amp;cron_element=...
            /// </summary>
            public string GetLink()
            {
                string parameters = _parameters == null ? null : _parameters();
                return "wizard.html?wizard=" + BaseInfo.Page + (string.IsNullOrEmpty(parameters) ? "" : "&" + parameters);
            }
        }
    }
}
