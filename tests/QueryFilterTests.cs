/*
 * Checks that a PollsQueryFilter comes back unchanged from its string form after URL encoding and
 * decoding, the path it takes from the command panel to the list.
 */
using System;
using System.Web;
using Telerik.Polls.WebControls;
using Xunit;

namespace Telerik.Polls.Tests
{
    public class QueryFilterTests
    {
        [Fact]
        public void FilterComesBackFromTheListUrl()
        {
            // The title and owner hold &, = and +, characters that a key=value format or URL
            // decoding could split or alter.
            var filter = new PollsQueryFilter { Title = "Fish & chips = 1+1", Owner = "Tom&Jerry", StartDate = new DateTime(2026, 1, 2), EndDate = new DateTime(2026, 3, 4) };

            // The command panel URL-encodes the filter; the list decodes it and deserializes it.
            var read = new PollsQueryFilter();
            read.Deserialize(HttpUtility.UrlDecode(HttpUtility.UrlEncode(filter.ToString())));

            Assert.Equal("Fish & chips = 1+1", read.Title);
            Assert.Equal("Tom&Jerry", read.Owner);
            Assert.Equal(filter.StartDate, read.StartDate);
            Assert.Equal(filter.EndDate, read.EndDate);
        }
    }
}
