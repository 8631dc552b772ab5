// Stand-in for Steamworks.Ugc.ResultPage: one page of a Workshop query.
using System.Collections.Generic;

namespace Steamworks.Ugc
{
    public partial struct ResultPage
    {
        readonly List<Item> entries;

        internal ResultPage(List<Item> entries)
        {
            this.entries = entries;
        }

        public int ResultCount => entries.Count;
        public IEnumerable<Item> Entries => entries;
    }
}
