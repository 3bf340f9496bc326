/*
 * Drives the main form through Driver on tab 1. Each test writes a two-polygon shapefile with NAME
 * and CODE attributes and opens it through the open handler. Some tests then export a preview and
 * read the temporary map XML it writes. They check the entity count and attribute values, that
 * every path point falls inside the width and height boxes, and that projection indices 1–4 change
 * the paths. They also check that a missing .dbf is reported and leaves export disabled.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Xunit;

namespace Map.Tests
{
	public class ShpTests
	{
		/// <summary>
		/// Two states as squares in degrees, in a folder whose name has capitals.
		/// </summary>
		private static string WriteShapefile(Driver d)
		{
			GeometryFactory oFactory = new GeometryFactory();
			List<IFeature> oFeatures = new List<IFeature>();
			// Each row is {west longitude, south latitude, side in degrees}, so Texas spans
			// -100..-94 by 30..36.
			double[][] dSquares = { new double[] { -100, 30, 6 }, new double[] { -90, 38, 4 } };
			string[] sNames = { "Texas", "Ohio" };
			for (int i = 0; i < 2; i++)
			{
				double dX = dSquares[i][0], dY = dSquares[i][1], dS = dSquares[i][2];
				// The ring repeats its first corner to close the polygon.
				Polygon oSquare = oFactory.CreatePolygon(new Coordinate[] { new Coordinate(dX, dY), new Coordinate(dX, dY + dS), new Coordinate(dX + dS, dY + dS), new Coordinate(dX + dS, dY), new Coordinate(dX, dY) });
				// CODE is the first two letters in capitals, giving "TE" and "OH".
				oFeatures.Add(new Feature(oSquare, new AttributesTable { { "NAME", sNames[i] }, { "CODE", sNames[i].Substring(0, 2).ToUpper() } }));
			}
			string sShp = d.File("Shapes/States.shp");
			// Writes the .shp together with its sibling .shx and .dbf files; the missing-.dbf test
			// relies on that sibling.
			Shapefile.WriteAllFeatures(oFeatures, sShp);
			return sShp;
		}

		private static XmlDocument Preview(Driver d, int iProjection)
		{
			// The projection must be chosen before the export handler runs, since the export reads
			// the combo box.
			d.Get<ComboBox>("cboProjection").SelectedIndex = iProjection;
			d.Click("btnExport_Click");
			return d.TempMap();
		}

		private static List<string> PathsInside(Driver d, XmlDocument oMap)
		{
			int iWidth = int.Parse(d.Text("txtWidth")), iHeight = int.Parse(d.Text("txtHeight"));
			List<string> oPaths = new List<string>();
			foreach (XmlNode oPath in oMap.SelectNodes("//root/entity/path"))
			{
				// The path text is a flat list of comma-separated x,y pairs, and at least six
				// values means at least three points.
				string[] sValues = oPath.InnerText.Split(',');
				Assert.True(sValues.Length >= 6);
				for (int i = 0; i < sValues.Length; i += 2)
				{
					Assert.InRange(int.Parse(sValues[i]), 0, iWidth);
					Assert.InRange(int.Parse(sValues[i + 1]), 0, iHeight);
				}
				oPaths.Add(oPath.InnerText);
			}
			// Each test shapefile has two records, so exactly two paths are expected.
			Assert.Equal(2, oPaths.Count);
			return oPaths;
		}

		[Fact]
		public void OpenThenPreviewWritesOneEntityPerRecord()
		{
			using (Driver d = new Driver())
			{
				d.Tab(1);
				d.Click("btnOpen_Click", WriteShapefile(d));
				ComboBox cboName = d.Get<ComboBox>("cboName"), cboCode = d.Get<ComboBox>("cboCode");
				// The attribute fields are offered in the order they were written.
				Assert.Equal(new object[] { "NAME", "CODE" }, new object[] { cboName.Items[0], cboName.Items[1] });
				Assert.Equal(2, cboCode.Items.Count);
				// Index 1 selects CODE, so the first entity's code comes out as "TE".
				cboCode.SelectedIndex = 1;
				XmlDocument oMap = Preview(d, 0);
				XmlNodeList oEntities = oMap.SelectNodes("//root/entity");
				Assert.Equal(2, oEntities.Count);
				Assert.Equal("TE", oEntities[0]["code"].InnerText);
				Assert.Equal("Ohio", oEntities[1]["name"].InnerText);
				Assert.NotNull(oMap.SelectSingleNode("//root/image"));
				PathsInside(d, oMap);
				Assert.Contains("MapViewer.htm?map=file://" + d.Get<string>("m_XmlFilePath"), d.Text("axWebBrowser1"));
				// A clean open and preview must raise no message.
				Assert.Empty(d.m_Messages);
			}
		}

		[Fact]
		public void PreviewWithEachProjectionGivesOtherPathsInsideTheBox()
		{
			using (Driver d = new Driver())
			{
				d.Tab(1);
				d.Click("btnOpen_Click", WriteShapefile(d));
				List<string> oPlain = PathsInside(d, Preview(d, 0));
				for (int i = 1; i <= 4; i++)
				{
					// Every projection other than index 0 must move at least one point, while
					// still keeping all points inside the box.
					Assert.NotEqual(oPlain, PathsInside(d, Preview(d, i)));
				}
			}
		}

		[Fact]
		public void OpenWithoutDbfIsReported()
		{
			using (Driver d = new Driver())
			{
				string sShp = WriteShapefile(d);
				string sDbf = Path.ChangeExtension(sShp, ".dbf");
				File.Delete(sDbf);
				d.Tab(1);
				d.Click("btnOpen_Click", sShp);
				// The only message names the missing .dbf path.
				Assert.StartsWith("Error reading " + sDbf, (string)Assert.Single(d.m_Messages));
				// Export stays disabled when the open fails.
				Assert.False(d.Get<Button>("btnExport").Enabled);
			}
		}
	}
}
