/*
 * Makes a deep copy of an object by writing it with DataContractSerializer into a memory stream
 * and reading a new instance back from the start of that stream.
 */
using System;
using System.Runtime.Serialization;
using System.IO;

namespace DalveRo.Commons.Search
{
	public class Tools
	{
        public static T Clone<T>(T source)
        {
            // The type check runs before the null check, so a null argument of a non-serializable
            // type still throws.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            if (Object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            Stream stream = new MemoryStream();
            using (stream)
            {
                serializer.WriteObject(stream, source);
                // WriteObject leaves the position at the end of the data, so without rewinding
                // ReadObject would find nothing to read.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)serializer.ReadObject(stream);
            }
        }
	}
}
