/*
 * Tests of Scrapper: the seven Extract methods return whole matches in order, or null on a bad
 * pattern; each IsValid method reports a match of its own pattern only, and throws on a null one.
 */
using System;
using Xunit;

namespace Fennevo.Library.WebSite.Tests
{
    public class ScrapperTests
    {
        private const string Page = "<a href=\"http://a.test/one\">One</a> <a HREF=\"http://a.test/two\">Two</a> "
            + "Mail ann@a.test or BOB@A.TEST. Phone: 555-0101, Fax: 555-0199. "
            + "<img src=\"LOGO.PNG\"> <img src=\"face.png\"> <video src=\"clip.mp4\"> Order #42 and #7.";

        private static Scrapper NewScrapper()
        {
            return new Scrapper
            {
                LinkRegex = "href=\"(http[^\"]+)\"",
                EmailRegex = @"[a-z]+@[a-z]+\.[a-z]+",
                PhoneRegex = @"Phone: \d{3}-\d{4}",
                FaxRegex = @"Fax: \d{3}-\d{4}",
                ImageRegex = @"\w+\.png",
                VideoRegex = @"\w+\.mp4",
                CustomRegex = @"#\d+",
            };
        }

        [Fact]
        public void Extract_methods_return_whole_matches_from_left_to_right()
        {
            Scrapper scrapper = NewScrapper();
            Assert.Equal(new[] { "href=\"http://a.test/one\"", "HREF=\"http://a.test/two\"" }, scrapper.ExtractLinks(Page));
            Assert.Equal(new[] { "ann@a.test", "BOB@A.TEST" }, scrapper.ExtractEmails(Page));
            Assert.Equal(new[] { "Phone: 555-0101" }, scrapper.ExtractPhones(Page));
            Assert.Equal(new[] { "Fax: 555-0199" }, scrapper.ExtractFaxes(Page));
            Assert.Equal(new[] { "LOGO.PNG", "face.png" }, scrapper.ExtractImages(Page));
            Assert.Equal(new[] { "clip.mp4" }, scrapper.ExtractVideos(Page));
            Assert.Equal(new[] { "#42", "#7" }, scrapper.ExtractCustoms(Page));
            // No match gives an empty array, unlike the null for a bad pattern.
            Assert.Empty(scrapper.ExtractVideos("no video here"));
        }

        [Fact]
        public void Extract_methods_return_null_for_a_null_or_invalid_pattern()
        {
            // VideoRegex and CustomRegex stay unset, so the null pattern case is covered along
            // with the invalid ones.
            Scrapper scrapper = new Scrapper { LinkRegex = "(", EmailRegex = "[", PhoneRegex = "(", FaxRegex = "[", ImageRegex = "(" };
            Func<string, string[]>[] extractors = { scrapper.ExtractLinks, scrapper.ExtractEmails, scrapper.ExtractPhones, scrapper.ExtractFaxes, scrapper.ExtractImages, scrapper.ExtractVideos, scrapper.ExtractCustoms };
            Assert.All(extractors, extract => Assert.Null(extract(Page)));
            // A null page also gives null.
            Assert.Null(NewScrapper().ExtractLinks(null));
        }

        [Fact]
        public void Each_IsValid_method_matches_its_own_pattern_and_throws_on_a_null_one()
        {
            Scrapper scrapper = NewScrapper();
            Func<string, bool>[] checks = { scrapper.IsValidLink, scrapper.IsValidEmail, scrapper.IsValidPhone, scrapper.IsValidFax, scrapper.IsValidImage, scrapper.IsValidVideo, scrapper.IsValidCustoms };
            // Texts line up with checks by index: text i is meant to pass check i only.
            string[] texts = { "see <a href=\"http://a.test\">", "write to ANN@A.TEST", "Phone: 555-0101", "Fax: 555-0199", "LOGO.PNG", "clip.mp4", "#42" };
            // This 7 by 7 grid needs each check true on its own text and false on the other six;
            // for example, the image check on "clip.mp4" must be false.
            for (int i = 0; i < checks.Length; i++)
                for (int j = 0; j < texts.Length; j++)
                    Assert.True(checks[i](texts[j]) == (i == j), "check " + i + " on " + texts[j]);
            // With no patterns set, IsValidLink throws, whereas the Extract methods return null.
            Assert.Throws<ArgumentNullException>(() => new Scrapper().IsValidLink(Page));
        }
    }
}
