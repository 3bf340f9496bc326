/*
 * Checks Projection.DegreesToMeters. Each projection index must send its own origin to (0, 0), and
 * the two conic indices must match unit-sphere reference coordinates once scaled to meters.
 */
using System.Drawing;
using Xunit;

namespace Map.Tests
{
	public class ProjectionTests
	{
		/// <summary>
		/// Turns the unit-sphere expected values into meters before they are compared.
		/// </summary>
		private const double m_dRadius = 6378137;

		[Theory]
		[InlineData(1, 0, 0)]
		[InlineData(2, -96, 0)]
		[InlineData(3, -96, 23)]
		[InlineData(4, -96, 23)]
		public void OriginProjectsToZero(int iProjection, double dLongitude, double dLatitude)
		{
			Assert.Equal(new Point(0, 0), new Projection(iProjection).DegreesToMeters(dLongitude, dLatitude));
		}

		/// <summary>
		/// Snyder's spherical worked examples (R = 1) for 35° N, 75° W.
		/// </summary>
		[Theory]
		[InlineData(3, 0.2952720, 0.2416774)]
		[InlineData(4, 0.2966785, 0.2462112)]
		public void ConicMatchesWorkedExample(int iProjection, double dX, double dY)
		{
			Point p = new Projection(iProjection).DegreesToMeters(-75, 35);
			// The result is a Point with whole-meter coordinates, so a ±1 window is allowed; for
			// index 3, X must lie within one of 0.2952720 × 6378137 ≈ 1,883,285.
			Assert.InRange(p.X, dX * m_dRadius - 1, dX * m_dRadius + 1);
			Assert.InRange(p.Y, dY * m_dRadius - 1, dY * m_dRadius + 1);
		}
	}
}
