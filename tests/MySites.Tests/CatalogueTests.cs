/*
 * Runs CatalogueService against the test web: it asks for the language list, the "ru" catalogue
 * and an unknown "xx" catalogue all at once. Each request's success and failure callbacks are
 * bridged into a TaskCompletionSource, so the three answers can be awaited and checked in any
 * order.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using MySites.Core.Services;
using Xunit;

namespace MySites.Tests
{
    public class CatalogueTests
    {
        [Fact]
        public async Task CatalogueService_GetsLanguagesAndCatalogues()
        {
            var service = new CatalogueService();
            var languages = new TaskCompletionSource<List<string>>();
            var catalogue = new TaskCompletionSource<List<Catalogue>>();
            var missing = new TaskCompletionSource<List<Catalogue>>();

            // SetResult and SetException are the callbacks, so whichever one the service calls
            // completes the task; if it called neither, the await would never finish.
            service.GetLanguagesAsync(languages.SetResult, languages.SetException);
            service.GetCatalogueAsync("ru", catalogue.SetResult, catalogue.SetException);
            service.GetCatalogueAsync("xx", missing.SetResult, missing.SetException);

            Assert.Equal(new[] { "en", "ru" }, await languages.Task);
            var news = (await catalogue.Task)[0];
            // The first site of the first category is expected to be autodetected and the second
            // not, so a single tuple checks both flags together with the title and the feed URL.
            Assert.Equal(("Новости", "http://news.example/rss.xml", true, false), (news.Title, news.Sites[0].FeedUrl, news.Sites[0].Autodetect, news.Sites[1].Autodetect));
            // A language the catalogue lacks is expected to arrive through the failure callback as
            // an HttpRequestException.
            await Assert.ThrowsAsync<HttpRequestException>(() => missing.Task);
        }
    }
}
