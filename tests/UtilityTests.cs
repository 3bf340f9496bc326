/*
 * Checks Utility's string helpers. GetInnerText reads an attribute value that is double-quoted,
 * single-quoted or bare, and returns "" when the attribute is absent. RetriveNodeText returns the
 * text between the first pair of markers, and InsertNodeText replaces that text.
 */
using Xunit;

namespace Map.Tests
{
	public class UtilityTests
	{
		[Theory]
		[InlineData(" src=\"us.gif\" usemap=\"#m\">", "src", "us.gif")]
		[InlineData(" src='us.gif'>", "src", "us.gif")]
		[InlineData(" src=us.gif usemap=#m>", "src", "us.gif")]
		[InlineData(" alt=texas>", "alt", "texas")]
		[InlineData(" shape=\"default\" nohref=\"nohref\">", "href", "nohref")]
		[InlineData(" shape=\"poly\">", "alt", "")]
		public void GetInnerTextReadsQuotedOrBareValue(string sTag, string sAttribute, string sValue)
		{
			Assert.Equal(sValue, Utility.GetInnerText(sTag, sAttribute));
		}

		[Fact]
		public void NodeTextIsFoundAndReplacedBetweenMarkers()
		{
			// Only the first marker pair is read, so "x" is ignored.
			Assert.Equal("us.gif", Utility.RetriveNodeText("<image>us.gif</image><image>x</image>", "<image>", "</image>"));
			// A missing closing marker gives "", and so does a missing opening marker.
			Assert.Equal("", Utility.RetriveNodeText("<image>us.gif", "<image>", "</image>"));
			Assert.Equal("", Utility.RetriveNodeText("us.gif</image>", "<image>", "</image>"));
			Assert.Equal("<root><image>ca.gif</image></root>", Utility.InsertNodeText("<root><image>us.gif</image></root>", "<image>", "</image>", "ca.gif"));
		}
	}
}
