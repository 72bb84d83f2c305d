namespace Torrimex.Navsuite.Geo
{
	public static class Angle
	{
		// The whole int range spans the circle: 2^31 units are 180 degrees.
		public static double Nrm(int angle)
		{
			return angle * 180.0 / 2147483648.0;
		}
	}
}
