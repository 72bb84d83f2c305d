// Stands in for the chart SDK's COM server and CMAdapter.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CMapSDKInterop.GeoDatabase;

namespace System.Runtime.CompilerServices
{
	// net48 lacks it; Mono runs what it marks on loading.
	class ModuleInitializerAttribute : Attribute
	{
	}
}

namespace CMapSDKInterop.GeoDatabase
{
	// Parts handed out as native objects that Mono wraps (shared/mono-com.md).
	static class ComPart
	{
		delegate int QueryInterface(IntPtr self, IntPtr iid, out IntPtr item);
		delegate int Count(IntPtr self);

		static readonly QueryInterface query = (IntPtr self, IntPtr iid, out IntPtr item) => { item = self; return 0; };
		static readonly Count count = self => 1;
		static readonly Hashtable parts = new Hashtable();

		// new CM93v3DatabaseClass() asks this table before CoCreateInstance.
		[ModuleInitializer]
		internal static void Register()
		{
			FieldInfo table = typeof(ExtensibleClassFactory).GetField("hashtable", BindingFlags.NonPublic | BindingFlags.Static);
			((Hashtable)table.GetValue(null))[typeof(CM93v3DatabaseClass)] = new ObjectCreationDelegate(outer => Native(new ChartDatabase(), typeof(CM93v3Database)));
		}

		// [vtable][Mono's link to the part], Mono's vtable but for IUnknown.
		static IntPtr Native(object part, Type type)
		{
			IntPtr entry = Marshal.GetComInterfaceForObject(part, type);
			IntPtr[] words = new IntPtr[9 + type.GetMethods().Length];
			Marshal.Copy(Marshal.ReadIntPtr(entry), words, 2, words.Length - 2);
			IntPtr native = Marshal.AllocHGlobal(words.Length * IntPtr.Size);
			words[0] = native + 2 * IntPtr.Size;
			words[1] = Marshal.ReadIntPtr(entry, IntPtr.Size);
			words[2] = Marshal.GetFunctionPointerForDelegate(query);
			words[3] = words[4] = Marshal.GetFunctionPointerForDelegate(count);
			Marshal.Copy(words, 0, native, words.Length);
			parts[native] = part;
			return native;
		}

		public static T Wrap<T>(object part)
		{
			return (T)Marshal.GetObjectForIUnknown(Native(part, typeof(T)));
		}

		public static object Find(object wrapper)
		{
			return parts[Marshal.GetIUnknownForObject(wrapper)];
		}
	}

	// The chart's objects or a data set's one, and their iterator.
	class ChartDatabase : CM93v3Database, IGeoDataSetIterator, IGeoObjectIterator
	{
		public ChartObject[] Items;
		int next;

		// The program passes null, so CM93 names the chart.
		public void Initialize(string config)
		{
			Items = Array.ConvertAll(File.ReadAllLines(config ?? Environment.GetEnvironmentVariable("CM93")), line => new ChartObject { Fields = line.Split(new char[] { ' ' }, 7) });
		}

		public IGeoDataSetIterator CreateDataSetIterator()
		{
			return ComPart.Wrap<IGeoDataSetIterator>(this);
		}

		public void Reset()
		{
			next = 0;
		}

		public int NextIGeoDataSet(uint count, out IGeoDataSet dataSet, out uint fetched)
		{
			return Fetch(out dataSet, out fetched);
		}

		public int Next(uint count, out IGeoObject geoObject, out uint fetched)
		{
			return Fetch(out geoObject, out fetched);
		}

		int Fetch<T>(out T item, out uint fetched)
		{
			fetched = (next < Items.Length) ? 1u : 0u;
			item = (fetched == 0) ? default(T) : ComPart.Wrap<T>(Items[next++]);
			return (int)(1 - fetched);
		}
	}

	// A line "section class guid lat lon timezone name", a data set of one object.
	class ChartObject : IGeoDataSet, IGeoObject
	{
		public string[] Fields;

		public uint ClassCode => (uint)Enum.Parse(typeof(GeoClassCodes), Fields[1]);
		public Guid GUID => new Guid(Fields[2]);

		// 180 degrees wraps to int.MinValue.
		public int Normalized(int field)
		{
			return (int)(long)Math.Round(double.Parse(Fields[field], CultureInfo.InvariantCulture) * 2147483648.0 / 180);
		}

		public IGeoObjectIterator CreateObjectIterator()
		{
			return ComPart.Wrap<IGeoObjectIterator>(new ChartDatabase { Items = new ChartObject[] { this } });
		}

		public IGeoAttribute GetAttribute(uint attributeID)
		{
			return ComPart.Wrap<IGeoAttribute>(new ChartAttribute { Value = (attributeID == (uint)GeoAttributeIDs.AT_OBJNAM) ? (object)Fields[6] : double.Parse(Fields[5], CultureInfo.InvariantCulture) });
		}
	}

	class ChartAttribute : IGeoAttribute
	{
		public object Value;

		public void VariantValue(out object value)
		{
			value = Value;
		}
	}
}

namespace CMAdapter
{
	public static class AObjectProperties
	{
		// PR_PRSP, the only property here, keeps one section.
		public static void SetProperty(object comObject, GeoPropertiesIDs property, object value)
		{
			ChartDatabase iterator = (ChartDatabase)ComPart.Find(comObject);
			iterator.Items = Array.FindAll(iterator.Items, item => value.Equals(Enum.Parse(value.GetType(), item.Fields[0])));
		}
	}

	public static class AGeoObject
	{
		public static bool GetMetrics(IGeoObject geoObject, ref int lat, ref int lon)
		{
			ChartObject chartObject = (ChartObject)ComPart.Find(geoObject);
			lat = chartObject.Normalized(3);
			lon = chartObject.Normalized(4);
			return true;
		}
	}
}
