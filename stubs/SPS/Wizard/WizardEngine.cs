// Stand-in for the maker's SPS.UI.WinForms.Wizard.WizardEngine<TContext> (page list, navigation and page life cycle).
using System;
using System.Collections.Generic;
using System.Xml;

namespace SPS.UI.WinForms.Wizard
{
    public class WizardEngine<TContext>
    {
        private readonly WizardBase<TContext> m_Wizard;
        private readonly List<PageInfo> m_PageInfos = new List<PageInfo>();

        internal WizardEngine(WizardBase<TContext> wizard, TContext context)
        {
            m_Wizard = wizard;
            Context = context;
            WizardTitle = "";
        }

        public TContext Context { get; private set; }

        /// <summary>One entry per &lt;Page&gt;, in XML order.</summary>
        public IList<PageInfo> PageInfos
        {
            get { return m_PageInfos; }
        }

        /// <summary>The PageInfos element of the page shown.</summary>
        public PageInfo ActivePageInfo { get; private set; }

        public WizardPageBase<TContext> ActivePage { get; private set; }

        public string WizardTitle { get; private set; }

        /// <summary>
        /// Reads &lt;Wizard Title="..."&gt;&lt;Page Type="full type name" Title="step" Description="header"&gt;&lt;Text&gt;...&lt;/Text&gt;&lt;/Page&gt;...&lt;/Wizard&gt;.
        /// </summary>
        public void LoadConfig(XmlDocument doc)
        {
            XmlElement root = doc.DocumentElement;
            if (root == null || root.Name != "Wizard")
            {
                throw new ArgumentException("The wizard configuration has no <Wizard> root element.", "doc");
            }
            m_PageInfos.Clear();
            WizardTitle = root.GetAttribute("Title");
            foreach (XmlElement page in root.SelectNodes("Page"))
            {
                XmlElement text = page["Text"];
                m_PageInfos.Add(new PageInfo(ResolveType(page.GetAttribute("Type")),
                    page.GetAttribute("Title"),
                    page.GetAttribute("Description"),
                    text == null ? null : TrimLines(text.InnerText)));
            }
            if (m_PageInfos.Count == 0)
            {
                throw new ArgumentException("The wizard configuration has no <Page> element.", "doc");
            }
            Trace.Write("LoadConfig: \"{0}\", {1} pages", WizardTitle, m_PageInfos.Count);
        }

        /// <summary>Shows the page at index, or the first one after it that does not skip itself.</summary>
        internal void Start(int index)
        {
            if (index < 0 || index >= m_PageInfos.Count)
            {
                throw new ArgumentOutOfRangeException("index", index, "No wizard page with this number.");
            }
            if (!MoveTo(index, 1))
            {
                throw new InvalidOperationException("Every wizard page from number " + index + " on skips itself.");
            }
        }

        internal void GoNext()
        {
            if (!ActivePage.CanGoNextPage())
            {
                Trace.Write("{0}.CanGoNextPage() = false", ActivePageInfo.Type);
                return;
            }
            MoveTo(m_PageInfos.IndexOf(ActivePageInfo) + 1, 1);
        }

        internal void GoPrevious()
        {
            if (!ActivePage.CanGoPreviousPage())
            {
                Trace.Write("{0}.CanGoPreviousPage() = false", ActivePageInfo.Type);
                return;
            }
            MoveTo(m_PageInfos.IndexOf(ActivePageInfo) - 1, -1);
        }

        /// <summary>Activates a fresh instance of the first page from index on (step +1 or -1) that does not skip itself.</summary>
        private bool MoveTo(int index, int step)
        {
            for (; index >= 0 && index < m_PageInfos.Count; index += step)
            {
                PageInfo info = m_PageInfos[index];
                WizardPageBase<TContext> page = (WizardPageBase<TContext>)Activator.CreateInstance(info.Type);
                page.Context = Context;
                if (page.SkeepMe())
                {
                    Trace.Write("page {0} ({1}) skipped", index, info.Type);
                    page.Dispose();
                    continue;
                }
                Activate(index, info, page);
                return true;
            }
            Trace.Write("no page to move to");
            return false;
        }

        private void Activate(int index, PageInfo info, WizardPageBase<TContext> page)
        {
            WizardPageBase<TContext> oldPage = ActivePage;
            GreetingPage<TContext> greeting = page as GreetingPage<TContext>;
            if (greeting != null)
            {
                greeting.Message = info.Text;
            }
            ActivePage = page;
            ActivePageInfo = info;
            m_Wizard.PrevButton.Enabled = index > 0;
            m_Wizard.NextButton.Enabled = index < m_PageInfos.Count - 1;
            m_Wizard.FinishButton.Enabled = true;
            m_Wizard.FinishButton.Text = WizardBase<TContext>.FinishButtonText;
            if (oldPage != null)
            {
                oldPage.Dispose();
            }
            Trace.Write("page {0} ({1}) activated", index, info.Type);
            // Activated before it gets a window handle: Mono selects the first row of a grid that has
            // one as soon as the row is added, before the page has set the row's Tag.
            page.Activate();
            m_Wizard.ShowPage(info, page);
            if (page.InitialControl != null)
            {
                page.InitialControl.Select();
            }
        }

        /// <summary>Finds a page type in the context's assembly, then in this library; generic pages are closed over TContext.</summary>
        private static Type ResolveType(string name)
        {
            foreach (System.Reflection.Assembly assembly in new[] { typeof(TContext).Assembly, typeof(WizardEngine<TContext>).Assembly })
            {
                Type type = assembly.GetType(name) ?? assembly.GetType(name + "`1");
                if (type != null)
                {
                    return type.IsGenericTypeDefinition ? type.MakeGenericType(typeof(TContext)) : type;
                }
            }
            throw new TypeLoadException("Wizard page type \"" + name + "\" not found.");
        }

        private static string TrimLines(string text)
        {
            string[] lines = text.Trim().Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = lines[i].Trim();
            }
            return string.Join(Environment.NewLine, lines);
        }
    }
}
