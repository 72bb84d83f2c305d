/*
 * Immutable record that ties a Guid identifier to a GlobePoint location and a float time zone
 * value, all stored as passed with no validation.
 */
using System;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
	public class TidePosition
	{
		public Guid ID { get; }
		public GlobePoint Position { get; }
		public float TimeZone { get; }

		public TidePosition(Guid id, GlobePoint position, float timeZone)
		{
			ID = id;
			Position = position;
			TimeZone = timeZone;
		}
	}
}
