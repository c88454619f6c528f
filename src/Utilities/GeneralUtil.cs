/*
 * Static helpers that round-trip objects as XML with XmlSerializer, parse numbers leniently and
 * format byte counts using 1024-based units.
 */
namespace Fenrario.Trinity.Common.Utilities
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Xml.Serialization;

	/// <summary/>
	public class GeneralUtil
	{
		#region Methods

		/// <summary/>
		public static string GetSerializedString(Type type, object objectToSerialize)
		{
			MemoryStream memStream = new MemoryStream();
			XmlSerializer serializer = new XmlSerializer(type);
			XmlTextWriter xmlWriter = new XmlTextWriter(memStream, null);
			serializer.Serialize(xmlWriter, objectToSerialize);
			// Rewinds to the start so the XmlDocument can read what was just written. Loading the
			// XML into it yields the whole output as one OuterXml string.
			memStream.Seek(0, SeekOrigin.Begin);

			XmlDocument serializedDocument = new XmlDocument();
			serializedDocument.Load(memStream);
			return serializedDocument.OuterXml;
		}

		/// <summary/>
		public static object GetDeserializedObject(Type type, string xmlToDeserializeFrom)
		{
			XmlSerializer serializer = new XmlSerializer(type);
			StringReader xmlStringReader = new StringReader(xmlToDeserializeFrom);
			XmlTextReader xmlTextReader = new XmlTextReader(xmlStringReader);
			// DTDs are refused and no resolver is set, so external entities in the input are not
			// fetched.
			xmlTextReader.DtdProcessing = DtdProcessing.Prohibit;
			xmlTextReader.XmlResolver = null;
			object deserializedObject = serializer.Deserialize(xmlTextReader);
			xmlTextReader.Close();
			xmlStringReader.Close();
			return deserializedObject;
		}

		/// <summary/>
		public static double GetObjectAsDouble(object value)
		{
			double doubleValue = 0;
			if (value != null)
			{
				// When parsing fails, TryParse sets doubleValue to 0, so bad text and null both
				// return 0. Parsing follows the current culture.
				double.TryParse(value.ToString(), out doubleValue);
			}
			return doubleValue;
		}

		/// <summary/>
		public static string Bytify(long bytes)
		{
			string returnval;
			// The thresholds are strict: exactly 1024 bytes prints "1024 B", while 1536 prints
			// "1.5 kB".
			if (bytes > 1073741824)
			{
				returnval = Math.Round(((double)bytes / 1073741824), 2) + " GB";
			}
			else if (bytes > 1048576)
			{
				returnval = Math.Round(((double)bytes / 1048576), 2) + " MB";
			}
			else if (bytes > 1024)
			{
				returnval = Math.Round(((double)bytes / 1024), 2) + " kB";
			}
			else
			{
				returnval = bytes + " B";
			}
			return returnval;
		}

		#endregion
	}
}
