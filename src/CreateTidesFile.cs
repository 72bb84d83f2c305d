/*
 * Builds a binary file of tide-station records from a CM93 chart database through COM interop.
 * Main takes an optional output path, defaulting to Tides.dat, and passes it to CreateFile.
 * CreateFile walks each dataset the iterator yields and each object in it, and gathers located
 * tidal-location objects in memory before writing anything. COM references are released as the
 * loops finish with them, and the outer finally releases any an exception left held.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.Logging;
using Torrimex.Navsuite.SharedLocalModules;

namespace Torrimex.Navsuite.CreateTidesFile
{
	static class CreateTidesFile
	{
		/// <summary>
		/// Exit code is 0 only when CreateFile returned a path; a null result or any exception
		/// gives -1.
		/// </summary>
		static int Main(string[] args)
		{
			string created = null;
			try
			{
				string path = (args.Length == 0) ? "Tides.dat" : args[0];
				created = CreateFile(path);
				Console.WriteLine((created == null) ? path + " not created" : path + " created");
			}
			catch
			{
				return -1;
			}
			if (created != null)
			{
				return 0;
			}
			return -1;
		}


		/// <summary>
		/// Returns path on success and null on any failure, which is logged rather than rethrown.
		/// </summary>
		private static string CreateFile(string path)
		{
			List<TidePosition> tides = new List<TidePosition>();

			CMapSDKInterop.GeoDatabase.CM93v3Database cm93 = null;

			CMapSDKInterop.GeoDatabase.IGeoDataSetIterator pIGeoDataSetIt = null;
			CMapSDKInterop.GeoDatabase.IGeoDataSet pIGeoDataSet = null;
			CMapSDKInterop.GeoDatabase.IGeoObjectIterator pIGeoObjectIt = null;
			CMapSDKInterop.GeoDatabase.IGeoObject pIGeoObject = null;
			FileStream stream = null;

			try
			{
				cm93 = new CMapSDKInterop.GeoDatabase.CM93v3DatabaseClass();
				cm93.Initialize(null);

				pIGeoDataSetIt = cm93.CreateDataSetIterator();
				pIGeoDataSetIt.Reset();

				// The property is set after Reset and before the first NextIGeoDataSet call, so it
				// applies to the whole walk.
				CMAdapter.AObjectProperties.SetProperty(pIGeoDataSetIt, CMapSDKInterop.GeoDatabase.GeoPropertiesIDs.PR_PRSP, CMapSDKInterop.GeoTypes.SupplementarySectionIDs.PRSP_TIDES);

				uint selectCount;
				// A return of 0 means a dataset was fetched; any other value ends the loop.
				while (pIGeoDataSetIt.NextIGeoDataSet(1, out pIGeoDataSet, out selectCount) == 0)
				{
					pIGeoObjectIt = pIGeoDataSet.CreateObjectIterator();
					pIGeoObjectIt.Reset();

					while (pIGeoObjectIt.Next(1, out pIGeoObject, out selectCount) == 0)
					{
						if (pIGeoObject.ClassCode == (uint)CMapSDKInterop.GeoDatabase.GeoClassCodes.GC_TDALOC)
						{
							CMapSDKInterop.GeoDatabase.IGeoAttribute attribut = pIGeoObject.GetAttribute((uint)CMapSDKInterop.GeoDatabase.GeoAttributeIDs.AT_OBJNAM);
							object value = String.Empty;
							attribut.VariantValue(out value);
							value.ToString();
							Marshal.ReleaseComObject(attribut);

							attribut = pIGeoObject.GetAttribute((uint)CMapSDKInterop.GeoDatabase.GeoAttributeIDs.AT_TIMZON);
							attribut.VariantValue(out value);
							Marshal.ReleaseComObject(attribut);


							int lat = 0, lon = 0;
							// Objects for which GetMetrics fails are left out of the file.
							if (CMAdapter.AGeoObject.GetMetrics(pIGeoObject, ref lat, ref lon))
							{
								GlobePoint pos = new GlobePoint(Angle.Nrm(lat), Angle.Nrm(lon));
								// value here holds the AT_TIMZON attribute read last; the double
								// unbox throws if that variant is not a boxed double, and the
								// catch keeps any old file.
								tides.Add(new TidePosition(pIGeoObject.GUID, pos, (float)(double)value));
							}
						}
						// Nulling each reference after release stops the finally block from
						// releasing it a second time.
						Marshal.ReleaseComObject(pIGeoObject);
						pIGeoObject = null;
					}
					Marshal.ReleaseComObject(pIGeoObjectIt);
					pIGeoObjectIt = null;
					Marshal.ReleaseComObject(pIGeoDataSet);
					pIGeoDataSet = null;
				}
				Marshal.ReleaseComObject(pIGeoDataSetIt);
				pIGeoDataSetIt = null;

				// Errors creating the directory are ignored; if it is still missing, File.Create
				// throws and the outer catch returns null.
				FileInfo dir = new FileInfo(path);
				try
				{
					Directory.CreateDirectory(dir.DirectoryName);
				}
				catch { }

				stream = File.Create(path);
				try
				{
					// Each record is 36 bytes: a 16-byte GUID, 8-byte Lat, 8-byte Lon and 4-byte
					// TimeZone, in machine byte order; 10 stations make a 360-byte file.
					for (int i = 0; i < tides.Count; i++)
					{
						TidePosition tidePos = tides[i];
						stream.Write(tidePos.ID.ToByteArray(), 0, 16);
						stream.Write(BitConverter.GetBytes(tidePos.Position.Lat), 0, 8);
						stream.Write(BitConverter.GetBytes(tidePos.Position.Lon), 0, 8);
						stream.Write(BitConverter.GetBytes(tidePos.TimeZone), 0, 4);
					}
				}
				finally
				{
					stream.Close();
				}
			}
			catch (Exception ex)
			{
				TraceLogFilter.Default.WriteLine("Create Tides {0}", ex.ToString());
				// stream is set only once File.Create succeeds, so only a file this call created
				// or truncated is deleted.
				if (stream != null)
					File.Delete(path);
				return null;
			}
			finally
			{
				if (pIGeoObjectIt != null)
					Marshal.FinalReleaseComObject(pIGeoObjectIt);
				if (pIGeoDataSetIt != null)
					Marshal.FinalReleaseComObject(pIGeoDataSetIt);
				if (pIGeoObject != null)
					Marshal.FinalReleaseComObject(pIGeoObject);
				if (pIGeoDataSet != null)
					Marshal.FinalReleaseComObject(pIGeoDataSet);
				if (cm93 != null)
					Marshal.FinalReleaseComObject(cm93);
			}
			return path;
		}
	}
}
