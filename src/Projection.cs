using System;
using System.Drawing;

namespace Map
{
	/// <summary>
	/// The map projections of the SHP Converter, in the order of its list: 1 Mercator, 2
	/// Transverse Mercator, 3 Albers Conic Equal Area, 4 Lambert Conformal Conic. The spherical
	/// forms of Snyder's Map Projections: A Working Manual, on a sphere of radius 6378137 m, with
	/// the usual parameters for the conterminous United States.
	/// </summary>
	public class Projection
	{
		private const double m_dRadius = 6378137;
		private int m_iProjection;
		private double m_dCentralMeridian = -96;
		private double m_dOriginLatitude = 23;
		private double m_dParallel1;
		private double m_dParallel2;

		public Projection(int iProjection)
		{
			m_iProjection = iProjection;
			switch (iProjection)
			{
				case 1:		//Mercator
					m_dCentralMeridian = 0;
					m_dOriginLatitude = 0;
					break;
				case 2:		//Transverse Mercator
					m_dOriginLatitude = 0;
					break;
				case 3:		//Albers Conic Equal Area
					m_dParallel1 = 29.5;
					m_dParallel2 = 45.5;
					break;
				case 4:		//Lambert Conformal Conic
					m_dParallel1 = 33;
					m_dParallel2 = 45;
					break;
			}
		}

		/// <summary>
		/// Projects a longitude and a latitude in degrees to x and y in meters.
		/// </summary>
		public Point DegreesToMeters(double dLongitude, double dLatitude)
		{
			double dLambda = ToRadians(dLongitude - m_dCentralMeridian);
			double dPhi = ToRadians(dLatitude);
			double dPhi0 = ToRadians(m_dOriginLatitude);
			double dPhi1 = ToRadians(m_dParallel1);
			double dPhi2 = ToRadians(m_dParallel2);
			double dX = 0, dY = 0;
			switch (m_iProjection)
			{
				case 1:
					dX = m_dRadius * dLambda;
					dY = m_dRadius * Math.Log(Math.Tan(Math.PI / 4 + dPhi / 2));
					break;
				case 2:
					double dB = Math.Cos(dPhi) * Math.Sin(dLambda);
					dX = m_dRadius / 2 * Math.Log((1 + dB) / (1 - dB));
					dY = m_dRadius * (Math.Atan2(Math.Tan(dPhi), Math.Cos(dLambda)) - dPhi0);
					break;
				case 3:
					double dN = (Math.Sin(dPhi1) + Math.Sin(dPhi2)) / 2;
					double dC = Math.Cos(dPhi1) * Math.Cos(dPhi1) + 2 * dN * Math.Sin(dPhi1);
					double dRho = m_dRadius * Math.Sqrt(dC - 2 * dN * Math.Sin(dPhi)) / dN;
					double dRho0 = m_dRadius * Math.Sqrt(dC - 2 * dN * Math.Sin(dPhi0)) / dN;
					dX = dRho * Math.Sin(dN * dLambda);
					dY = dRho0 - dRho * Math.Cos(dN * dLambda);
					break;
				case 4:
					double dL = Math.Log(Math.Cos(dPhi1) / Math.Cos(dPhi2))
						/ Math.Log(Math.Tan(Math.PI / 4 + dPhi2 / 2) / Math.Tan(Math.PI / 4 + dPhi1 / 2));
					double dF = Math.Cos(dPhi1) * Math.Pow(Math.Tan(Math.PI / 4 + dPhi1 / 2), dL) / dL;
					double dRhoL = m_dRadius * dF / Math.Pow(Math.Tan(Math.PI / 4 + dPhi / 2), dL);
					double dRhoL0 = m_dRadius * dF / Math.Pow(Math.Tan(Math.PI / 4 + dPhi0 / 2), dL);
					dX = dRhoL * Math.Sin(dL * dLambda);
					dY = dRhoL0 - dRhoL * Math.Cos(dL * dLambda);
					break;
			}
			return new Point((int)Math.Round(dX), (int)Math.Round(dY));
		}

		private static double ToRadians(double dDegrees)
		{
			return dDegrees * Math.PI / 180;
		}
	}
}
