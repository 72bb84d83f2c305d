/*
 * Immutable latitude and longitude pair, stored as passed with no range checks.
 */
namespace Torrimex.Navsuite.Geo
{
	public class GlobePoint
	{
		public double Lat { get; }
		public double Lon { get; }

		public GlobePoint(double lat, double lon)
		{
			Lat = lat;
			Lon = lon;
		}
	}
}
