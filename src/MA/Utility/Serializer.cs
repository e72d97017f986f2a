using System;

namespace MA.Utility
{
	public class Serializer<T>
	{
		public static void Serialize(T t, string filename)
		{
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.Create);
			try
			{
				serializer.Serialize(stream, t);
			}
			finally
			{
				stream.Close();
			}
		}


		/// <summary>
		/// Deserialize a serialized object from the given file. Returns default(T) if an exception occurs.
		/// Note that the Type must be BinarySerializable! (Pun intended)
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static T DeSerialize(string filename)
		{
			try
			{
				using (System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.Open))
				{
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter deserializer = 
						new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					T t = (T)deserializer.Deserialize(stream);
					return t;
				}
			}
			catch (System.Runtime.Serialization.SerializationException)
			{
			}
			catch (System.IO.InvalidDataException)
			{
			}
			catch (System.IO.FileNotFoundException)
			{
			}
			return default(T);
		}
	}


}
