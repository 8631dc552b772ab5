// Stand-in for Steamworks.Ugc.Query: pages through the items in the Workshop folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Steamworks.Ugc
{
    public partial struct Query
    {
        enum Order { Published, VoteScore, UpdateDate, TitleAsc, Trend, TotalPlaytime }

        // Steam's page size for Workshop queries.
        const int PageSize = 50;

        List<string> tags;
        bool matchAnyTag;
        bool userPublished;
        bool byFriends;
        Order order;

        public static Query Items => new Query();

        public Query WithTag(string tag) { tags = new List<string>(tags ?? new List<string>()) { tag }; return this; }
        public Query MatchAnyTag() { matchAnyTag = true; return this; }
        public Query WhereUserPublished() { userPublished = true; return this; }
        public Query CreatedByFriends() { byFriends = true; return this; }
        public Query RankedByTrend() { order = Order.Trend; return this; }
        public Query RankedByTotalPlaytime() { order = Order.TotalPlaytime; return this; }
        public Query SortByVoteScore() { order = Order.VoteScore; return this; }
        public Query SortByUpdateDate() { order = Order.UpdateDate; return this; }
        public Query SortByTitleAsc() { order = Order.TitleAsc; return this; }

        public Task<ResultPage?> GetPageAsync(int page)
        {
            Query q = this;
            return Task.Run(() => q.GetPage(page));
        }

        ResultPage? GetPage(int page)
        {
            if (page < 1) return null;
            List<WorkshopRecord> all;
            lock (Workshop.Gate) all = Workshop.All();

            Query q = this;
            IEnumerable<WorkshopRecord> found = all.Where(r =>
                (q.tags == null || (q.matchAnyTag ? q.tags.Any(r.Tags.Contains) : q.tags.All(r.Tags.Contains)))
                && (q.userPublished ? r.OwnerId == SteamClient.User.Id : r.Public)
                // The stand-in's user has no friends on Steam.
                && !q.byFriends);

            switch (order)
            {
                // Steam ranks by recent trend and by total playtime; here trend uses the stored
                // score, as vote score does, and playtime uses the subscriber count.
                case Order.VoteScore:
                case Order.Trend: found = found.OrderByDescending(r => r.Score).ThenBy(r => r.Id); break;
                case Order.TotalPlaytime: found = found.OrderByDescending(r => r.Subscribers.Count).ThenBy(r => r.Id); break;
                case Order.UpdateDate: found = found.OrderByDescending(r => r.Updated).ThenBy(r => r.Id); break;
                case Order.TitleAsc: found = found.OrderBy(r => r.Title, StringComparer.Ordinal).ThenBy(r => r.Id); break;
                default: found = found.OrderBy(r => r.Id); break;
            }

            return new ResultPage(found.Skip((page - 1) * PageSize).Take(PageSize).Select(r => new Item(r)).ToList());
        }
    }
}
