/*
 * Drives the XML Viewer tab against a two-entity map file with its image beside it. The tests
 * check that the image is copied to a temp path and previewed, that a missing image is reported
 * and cleared, and that a replacement image is copied next to the map once the prompt is answered
 * Yes. Clicking a region, simulated by script in the browser, fills the edit boxes. Edits go to
 * the temporary map and leave the source file unchanged. The action picker returns a path relative
 * to the map.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Map.Tests
{
	public class XmlViewerTests
	{
		/// <summary>
		/// Entity 0 wraps its code and name in CDATA, while entity 1 uses plain text and adds an
		/// action; both paths have three points.
		/// </summary>
		private const string m_sMap = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<root>\n<image>us.gif</image>\n"
			+ "<entity>\n<code><![CDATA[TX]]></code><name><![CDATA[Texas]]></name>\n<path>10,10,50,10,50,40</path>\n</entity>\n"
			+ "<entity>\n<code>OH</code><name>Ohio</name><action>ohio.xml</action>\n<path>60,10,90,10,90,40</path>\n</entity>\n</root>";

		/// <summary>
		/// Opens Maps/map.xml, with its image beside it, on the XML Viewer tab.
		/// </summary>
		public static string Open(Driver d)
		{
			// The image must exist beside the map, or opening reports it as missing.
			File.WriteAllBytes(d.File("Maps/us.gif"), Driver.m_Image);
			string sMap = d.File("Maps/map.xml", m_sMap);
			d.Click("btnOpenXmlFile_Click", sMap);
			return sMap;
		}

		private static string TempImage(Driver d)
		{
			string sImage = d.TempMap().SelectSingleNode("//root/image").InnerText;
			// A non-empty image entry must point at the temp copy, not at the original file.
			Assert.Equal(sImage, sImage == "" ? "" : "file://" + d.Get<string>("m_ImgFilePath"));
			return sImage;
		}

		[Fact]
		public void OpenPreviewsImageThatCanBeReplacedOrCleared()
		{
			using (Driver d = new Driver())
			{
				Open(d);
				Assert.Equal("us.gif", d.Text("txtImageFileName0"));
				TempImage(d);
				Assert.Equal(Driver.m_Image, File.ReadAllBytes(d.Get<string>("m_ImgFilePath")));
				Assert.Contains("MapViewer.htm?map=file://" + d.Get<string>("m_XmlFilePath"), d.Text("axWebBrowser1"));

				// Opens a map whose image gone.gif does not exist.
				d.Click("btnOpenXmlFile_Click", d.File("Maps/gone.xml", m_sMap.Replace("us.gif", "gone.gif")));
				Assert.StartsWith("Image file does not exist: ", (string)Assert.Single(d.m_Messages));
				Assert.Equal("", TempImage(d));
				// Cleared because later checks expect exactly one message.
				d.m_Messages.Clear();
				Open(d);

				File.WriteAllText(d.File("Other/ca.gif"), "ca");
				// Yes answers the copy prompt, so ca.gif is copied into the map's folder and the
				// name box shows only the file name.
				d.Click("btnOpenXmlFileImg_Click", d.File("Other/ca.gif"), DialogResult.Yes);
				Assert.StartsWith("Copy file to ", (string)Assert.Single(d.m_Messages));
				Assert.Equal("ca", File.ReadAllText(d.File("Maps/ca.gif")));
				Assert.Equal("ca.gif", d.Text("txtImageFileName0"));
				TempImage(d);
				Assert.Equal("ca", File.ReadAllText(d.Get<string>("m_ImgFilePath")));

				d.Get<TextBox>("txtImageFileName0").Text = "";
				// Emptying the name box and running its KeyUp handler removes the image from the
				// temp map.
				d.Click("txtImageFileName0_KeyUp");
				Assert.Equal("", TempImage(d));
			}
		}

		[Fact]
		public void ClickedRegionFillsBoxesAndEditsChangeTempMap()
		{
			using (Driver d = new Driver())
			{
				string sMap = Open(d);
				mshtml.IHTMLDocument2 oDocument = (mshtml.IHTMLDocument2)d.Get<AxSHDocVw.AxWebBrowser>("axWebBrowser1").Document;
				// Setting the entity id to 1 and raising the ready flag fills the boxes with the
				// second entity, since ids count from zero.
				oDocument.parentWindow.execScript("idEntityId.innerHTML = '1'; idDataReady.innerHTML = '1';", "JavaScript");
				Assert.Equal("OH", d.Text("txtPolyCode"));
				Assert.Equal("Ohio", d.Text("txtPolyName"));
				Assert.Equal("ohio.xml", d.Text("txtMapAction"));

				d.Get<TextBox>("txtPolyName").Text = "Ohio State";
				// Leaving the name box writes the edit into the temp map only, and the source file
				// stays as written.
				d.Click("txtPolyName_Leave");
				Assert.Equal("Ohio State", d.TempMap().SelectNodes("//root/entity")[1]["name"].InnerText);
				Assert.Equal(m_sMap, File.ReadAllText(sMap));

				d.Click("btnOpenXmlFile_Click", d.File("Maps/west.xml", m_sMap.Replace("Texas", "Utah")));
				// The document is fetched again after the new map is opened.
				oDocument = (mshtml.IHTMLDocument2)d.Get<AxSHDocVw.AxWebBrowser>("axWebBrowser1").Document;
				oDocument.parentWindow.execScript("idEntityId.innerHTML = '0'; idDataReady.innerHTML = '1';", "JavaScript");
				// Entity 0 now shows the new map's data, not the earlier file's.
				Assert.Equal("Utah", d.Text("txtPolyName"));
			}
		}

		[Fact]
		public void ActionPickerGivesPathRelativeToMap()
		{
			using (Driver d = new Driver())
			{
				Open(d);
				// The picked file is Maps/Sub/next.xml, and the action comes back relative to the
				// map folder, lower-cased with forward slashes.
				d.Click("btnPolyAction_Click", d.File("Maps/Sub/next.xml", "<root/>"));
				Assert.Equal("sub/next.xml", d.Text("txtMapAction"));
			}
		}
	}
}
