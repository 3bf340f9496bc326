/*
 * Tests the import of an HTML image map, opened from a local file and from a URL. Each poly area
 * must become an entity in the temp map, and any other shaped area must be reported. The page's
 * image must be copied along with the map, and saving must place the image beside the saved map.
 * Each test drives Form1 through a Driver, which answers the handler's dialogs in the order they
 * are queued.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Xunit;

namespace Map.Tests
{
	public class ImageMapTests
	{
		/// <summary>
		/// Two poly areas are named, one by alt and one by title. The rect area must be reported,
		/// and the default area must give neither an entity nor a message. The image src is
		/// relative to the page's folder.
		/// </summary>
		private const string m_sPage = "<html><body>\n<img src=\"img/us.gif\" usemap=\"#states\">\n<map name=\"states\">\n"
			+ "<area shape=\"poly\" coords=\"10,10,50,10,50,40\" alt=\"Texas\" href=\"tx.htm\">\n"
			+ "<area shape=\"poly\" coords=\"60,10,90,10,90,40\" title=\"Ohio\" href=\"oh.htm\">\n"
			+ "<area shape=\"rect\" coords=\"0,0,5,5\" alt=\"Box\" href=\"box.htm\">\n"
			+ "<area shape=\"default\" nohref=\"nohref\">\n</map></body></html>";

		/// <summary>
		/// The page, with its image in its img folder, opened while the working folder is
		/// elsewhere.
		/// </summary>
		private static void OpenFile(Driver d)
		{
			File.WriteAllBytes(d.File("Pages/img/us.gif"), Driver.m_Image);
			// The working folder is set to the test root, not to Pages, so img/us.gif can only
			// resolve against the page's own folder.
			Environment.CurrentDirectory = d.m_sDir;
			d.Tab(3);
			// The page path is the answer typed into the open-file dialog that the handler shows.
			d.Click("btnHtmlFile_Click", d.File("Pages/states.htm", m_sPage));
		}

		/// <summary>
		/// One entity a poly area, the box reported and left out, and the image in the temp map.
		/// </summary>
		private static void AssertMap(Driver d)
		{
			XmlDocument oMap = d.TempMap();
			XmlNodeList oEntities = oMap.SelectNodes("//root/entity");
			// Four areas give two entities: the rect is left out and reported, and the default
			// area is dropped silently.
			Assert.Equal(2, oEntities.Count);
			// Code and name are lowercased from alt or title, so "Texas" becomes "texas".
			Assert.Equal("texas", oEntities[0]["code"].InnerText);
			Assert.Equal("ohio", oEntities[1]["name"].InnerText);
			Assert.Equal("60,10,90,10,90,40", oEntities[1]["path"].InnerText);
			Assert.Equal("box is not a polygon.", Assert.Single(d.m_Messages));
			string sImage = d.Get<string>("m_ImgFilePath");
			Assert.Equal("file://" + sImage, oMap.SelectSingleNode("//root/image").InnerText);
			Assert.Equal(Driver.m_Image, File.ReadAllBytes(sImage));
		}

		[Fact]
		public void FileOpenWithRelativeSrcBringsImage()
		{
			using (Driver d = new Driver())
			{
				OpenFile(d);
				Assert.Equal("us.gif", d.Text("txtImageFileName3"));
				AssertMap(d);
			}
		}

		[Fact]
		public void UrlOpenDownloadsPageAndImage()
		{
			// Port 0 lets the system pick a free port. The listener is stopped right away so
			// HttpListener can bind the same port.
			TcpListener oPort = new TcpListener(IPAddress.Loopback, 0);
			oPort.Start();
			string sBase = "http://127.0.0.1:" + ((IPEndPoint)oPort.LocalEndpoint).Port + "/maps/";
			oPort.Stop();
			using (HttpListener oServer = new HttpListener())
			using (Driver d = new Driver())
			{
				oServer.Prefixes.Add(sBase);
				oServer.Start();
				new Thread(delegate ()
				{
					// The thread serves exactly two requests: the image path gets the image and
					// any other path gets the page.
					for (int i = 0; i < 2; i++)
					{
						HttpListenerContext oContext = oServer.GetContext();
						byte[] oBody = oContext.Request.Url.AbsolutePath == "/maps/img/us.gif" ? Driver.m_Image : System.Text.Encoding.ASCII.GetBytes(m_sPage);
						oContext.Response.OutputStream.Write(oBody, 0, oBody.Length);
						oContext.Response.Close();
					}
				}).Start();
				d.Tab(2);
				d.Get<System.Windows.Forms.TextBox>("txtURL").Text = sBase + "states.htm";
				// No answer is queued because loading a URL should show no dialog; Click asserts
				// the queue is empty afterwards.
				d.Click("btnURL_Click");
				Assert.Equal("us.gif", d.Text("txtImageFileName2"));
				AssertMap(d);
			}
		}

		[Fact]
		public void SaveCopiesImageBesideMap()
		{
			using (Driver d = new Driver())
			{
				d.Click("btnHtmlSave_Click");
				Assert.Equal("There is no map to save.", Assert.Single(d.m_Messages));
				d.m_Messages.Clear();
				OpenFile(d);
				string sSaved = d.File("Out/saved.xml");
				d.Click("btnHtmlSave_Click", sSaved);
				XmlDocument oSaved = new XmlDocument();
				oSaved.Load(sSaved);
				// In the saved map the image is the bare file name, and the copy sits in Out next
				// to saved.xml.
				Assert.Equal("us.gif", oSaved.SelectSingleNode("//root/image").InnerText);
				Assert.Equal(2, oSaved.SelectNodes("//root/entity").Count);
				Assert.Equal(Driver.m_Image, File.ReadAllBytes(d.File("Out/us.gif")));

				File.Delete(sSaved);
				// No answer is queued, so any file dialog that appears is cancelled; the deleted
				// file must stay absent.
				d.Click("btnHtmlSave_Click");
				Assert.False(File.Exists(sSaved));
			}
		}

		[Fact]
		public void MissingImageIsReported()
		{
			using (Driver d = new Driver())
			{
				OpenFile(d);
				File.Delete(d.File("Pages/img/us.gif"));
				d.Click("btnHtmlFile_Click", d.File("Pages/states.htm"));
				// The message names the full path where the image was expected, and the temp map's
				// image element is left empty.
				Assert.Contains("Image file does not exist: " + d.File("Pages/img/us.gif"), d.m_Messages.ToArray());
				Assert.Equal("", d.TempMap().SelectSingleNode("//root/image").InnerText);
			}
		}
	}
}
