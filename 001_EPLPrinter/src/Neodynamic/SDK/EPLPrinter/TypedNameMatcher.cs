/*
 * A render filter that accepts a record by exact name and, for the two record types that carry a
 * title, also by that title.
 */
namespace Neodynamic.SDK.EPLPrinter
{
    internal class TypedNameMatcher : IRenderFilter
    {
        private readonly string name;
        private readonly string title;
        /// <summary>
        /// Both values are kept for Accepts, which compares them with Equals, so the case must
        /// match.
        /// </summary>
        public TypedNameMatcher(string name, string title)
        {
            this.name = name;
            this.title = title;
        }

        /// <summary>
        /// Matches on an equal name. A TextItem or CodeTable must also have an equal title.
        /// </summary>
        public bool Accepts(Record record)
        {
            if (record.Name.Equals(this.name))
            {
                if (record is TextItem)
                {
                    if (!((TextItem)record).GetTitle().Equals(this.title))
                    {
                        return false;
                    }
                }

                // For a CodeTable, the title is compared against its caption.
                if (record is CodeTable && !((CodeTable)record).GetCaption().Equals(this.title))
                {
                    return false;
                }

                return true;
            }

            return false;
        }
    }
}
