using Xunit;

namespace MySites.Tests
{
    public class AppStartTests
    {
        // J1/J5: the launcher's splash screen passes to the main screen with its three pages, where the
        // empty sites page opens the add-site dialog.
        [Fact]
        public void StartShowsTheMainScreenWithItsThreePages()
        {
            using var phone = DeviceSession.Start();

            var main = phone.Launch.Substring(phone.Launch.LastIndexOf("== ", System.StringComparison.Ordinal));
            Assert.StartsWith("== MainActivity", main);
            Assert.Contains("pager CustomViewPager page 1 of 3", main);
            Assert.Contains("sites_list_btn ImageButton image=sites_list_page_btn_selected", main);
            Assert.Contains("favorites_btn ImageButton image=favorites_page_btn", main);
            Assert.Contains("catalog_btn ImageButton image=catalog_page_btn", main);
            // No site yet: the sites page asks for one.
            Assert.Contains("list ListView 0 rows", main);
            Assert.Contains("dialog \"Site address\"", main);
        }
    }
}
