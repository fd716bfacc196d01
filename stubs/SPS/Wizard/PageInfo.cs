// Stand-in for the maker's SPS.UI.WinForms.Wizard.PageInfo (one <Page> of the wizard configuration).
using System;

namespace SPS.UI.WinForms.Wizard
{
    public class PageInfo
    {
        internal PageInfo(Type type, string title, string description, string text)
        {
            Type = type;
            Title = title;
            Description = description;
            Text = text;
        }

        /// <summary>Page class, closed over the wizard's context type when generic.</summary>
        public Type Type { get; private set; }

        /// <summary>Step name shown in the step list.</summary>
        public string Title { get; private set; }

        /// <summary>Header text shown above the page.</summary>
        public string Description { get; private set; }

        /// <summary>Content of the optional &lt;Text&gt; element (greeting text).</summary>
        public string Text { get; private set; }
    }
}
