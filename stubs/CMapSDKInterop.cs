// Stands in for the chart SDK's interop assembly.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CMapSDKInterop.GeoTypes
{
	public enum SupplementarySectionIDs : uint { PRSP_TIDES }
}

namespace CMapSDKInterop.GeoDatabase
{
	public enum GeoPropertiesIDs : uint { PR_PRSP }
	public enum GeoClassCodes : uint { GC_TDALOC }
	public enum GeoAttributeIDs : uint { AT_OBJNAM, AT_TIMZON }

	[ComImport, Guid("00131251-d915-4cb2-ab64-c836518ec0d5")]
	public interface CM93v3Database
	{
		void Initialize(string config);
		IGeoDataSetIterator CreateDataSetIterator();
	}

	[ComImport, Guid("6cf904a9-9bec-481b-bab7-172a0a8bf25d")]
	public class CM93v3DatabaseClass : CM93v3Database
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern void Initialize(string config);
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern IGeoDataSetIterator CreateDataSetIterator();
	}

	[ComImport, Guid("27fa9766-c549-4500-97ca-5c18638d56c1")]
	public interface IGeoDataSetIterator
	{
		void Reset();
		[PreserveSig]
		int NextIGeoDataSet(uint count, out IGeoDataSet dataSet, out uint fetched);
	}

	[ComImport, Guid("64ebf265-cf4a-4252-bc7b-1d0a0ecf6c46")]
	public interface IGeoDataSet
	{
		IGeoObjectIterator CreateObjectIterator();
	}

	[ComImport, Guid("932be09d-4a2b-4d87-a64f-ec8a6fd73c8a")]
	public interface IGeoObjectIterator
	{
		void Reset();
		[PreserveSig]
		int Next(uint count, out IGeoObject geoObject, out uint fetched);
	}

	[ComImport, Guid("447f3b53-2308-4957-ab50-adc2833dbd0f")]
	public interface IGeoObject
	{
		uint ClassCode { get; }
		Guid GUID { get; }
		IGeoAttribute GetAttribute(uint attributeID);
	}

	[ComImport, Guid("88c20315-fb70-442e-8401-0a4db17fa4ad")]
	public interface IGeoAttribute
	{
		void VariantValue(out object value);
	}
}
