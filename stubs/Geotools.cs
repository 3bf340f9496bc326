// A replacement for the Geotools library, which no registry here serves. It holds only the
// members Form1 calls and hands the reading of .shp and .dbf files on to
// NetTopologySuite.IO.Esri.Shapefile.
using System.Collections;
using System.IO;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shp;
using NetTopologySuite.IO.Esri.Shp.Readers;
using Geotools.Geometries;

namespace Geotools.Geometries
{
	/// <summary>
	/// Handed to ShapefileReader; the geometries come from NetTopologySuite's own factory.
	/// </summary>
	public class GeometryFactory
	{
	}

	/// <summary>
	/// The bounding box of a shapefile.
	/// </summary>
	public class Envelope
	{
		private NetTopologySuite.Geometries.Envelope m_Envelope;

		public Envelope(NetTopologySuite.Geometries.Envelope oEnvelope)
		{
			m_Envelope = oEnvelope;
		}
		public double MinimumX { get { return m_Envelope.MinX; } }
		public double MinimumY { get { return m_Envelope.MinY; } }
		public double MaximumX { get { return m_Envelope.MaxX; } }
		public double MaximumY { get { return m_Envelope.MaxY; } }
		public double Width { get { return m_Envelope.Width; } }
		public double Height { get { return m_Envelope.Height; } }
	}

	/// <summary>
	/// The points of a geometry; each item has X and Y.
	/// </summary>
	public class CoordinateCollection
	{
		private NetTopologySuite.Geometries.Coordinate[] m_Coordinates;

		public CoordinateCollection(NetTopologySuite.Geometries.Coordinate[] oCoordinates)
		{
			m_Coordinates = oCoordinates;
		}
		public int Count { get { return m_Coordinates.Length; } }
		public NetTopologySuite.Geometries.Coordinate this[int iIndex] { get { return m_Coordinates[iIndex]; } }
	}

	/// <summary>
	/// One shape. GetGeometryType gives the type's name, such as "MultiPolygon".
	/// </summary>
	public class Geometry
	{
		protected NetTopologySuite.Geometries.Geometry m_Geometry;

		public Geometry(NetTopologySuite.Geometries.Geometry oGeometry)
		{
			m_Geometry = oGeometry;
		}
		public string GetGeometryType()
		{
			return m_Geometry.GeometryType;
		}
		public CoordinateCollection GetCoordinates()
		{
			return new CoordinateCollection(m_Geometry.Coordinates);
		}
		/// <summary>
		/// Wraps a NetTopologySuite geometry in the class of its kind.
		/// </summary>
		public static Geometry Create(NetTopologySuite.Geometries.Geometry oGeometry)
		{
			if (oGeometry is NetTopologySuite.Geometries.MultiPolygon)
			{
				return new MultiPolygon(oGeometry);
			}
			if (oGeometry is NetTopologySuite.Geometries.Polygon)
			{
				return new Polygon(oGeometry);
			}
			return new Geometry(oGeometry);
		}
	}

	public class Polygon : Geometry
	{
		public Polygon(NetTopologySuite.Geometries.Geometry oGeometry) : base(oGeometry)
		{
		}
	}

	/// <summary>
	/// Enumerates its parts as Polygon.
	/// </summary>
	public class MultiPolygon : Geometry, IEnumerable
	{
		public MultiPolygon(NetTopologySuite.Geometries.Geometry oGeometry) : base(oGeometry)
		{
		}
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < m_Geometry.NumGeometries; i++)
			{
				yield return new Polygon(m_Geometry.GetGeometryN(i));
			}
		}
	}

	/// <summary>
	/// The shapes of a shapefile, in record order.
	/// </summary>
	public class GeometryCollection
	{
		private ArrayList m_Geometries = new ArrayList();

		public int Count { get { return m_Geometries.Count; } }
		public Geometry this[int iIndex] { get { return (Geometry)m_Geometries[iIndex]; } }
		public void Add(Geometry oGeometry)
		{
			m_Geometries.Add(oGeometry);
		}
	}
}

namespace Geotools.Data
{
	public class ShapefileHeader
	{
		public Envelope Bounds;
	}

	/// <summary>
	/// Reads the .shp file: its bounds on construction, its shapes with ReadAll.
	/// </summary>
	public class ShapefileReader
	{
		private string m_sFileName;
		public ShapefileHeader Header = new ShapefileHeader();

		public ShapefileReader(string sFileName, GeometryFactory oFactory)
		{
			m_sFileName = sFileName;
			using (FileStream oStream = File.OpenRead(sFileName))
			using (ShpReader oReader = Shp.OpenRead(oStream))
			{
				Header.Bounds = new Envelope(oReader.BoundingBox);
			}
		}
		public GeometryCollection ReadAll()
		{
			GeometryCollection oShapes = new GeometryCollection();
			using (FileStream oStream = File.OpenRead(m_sFileName))
			using (ShpReader oReader = Shp.OpenRead(oStream))
			{
				while (oReader.Read())
				{
					oShapes.Add(Geometry.Create(oReader.Geometry));
				}
			}
			return oShapes;
		}
	}

	public class DbaseFieldDescriptor
	{
		public string Name;
	}

	public class DbaseFileHeader
	{
		public DbaseFieldDescriptor[] Fields;
	}

	/// <summary>
	/// Reads a .dbf file. Enumerating it gives one ArrayList of values a record, in field order.
	/// </summary>
	public class DbaseFileReader : IEnumerable
	{
		private string m_sFileName;

		public DbaseFileReader(string sFileName)
		{
			m_sFileName = sFileName;
		}
		public DbaseFileHeader GetHeader()
		{
			DbaseFileHeader oHeader = new DbaseFileHeader();
			using (DbfReader oReader = new DbfReader(m_sFileName))
			{
				oHeader.Fields = new DbaseFieldDescriptor[oReader.Fields.Count];
				for (int i = 0; i < oReader.Fields.Count; i++)
				{
					oHeader.Fields[i] = new DbaseFieldDescriptor();
					oHeader.Fields[i].Name = oReader.Fields[i].Name;
				}
			}
			return oHeader;
		}
		public IEnumerator GetEnumerator()
		{
			using (DbfReader oReader = new DbfReader(m_sFileName))
			{
				while (oReader.Read())
				{
					ArrayList aValues = new ArrayList();
					foreach (DbfField oField in oReader.Fields)
					{
						aValues.Add(oField.Value);
					}
					yield return aValues;
				}
			}
		}
	}
}
