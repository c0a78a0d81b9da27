/*
 * Thin wrappers over Newtonsoft.Json that turn JSON text into a typed object and back.
 */
using Newtonsoft.Json;

namespace PelreVik
{
	public static class ProtoWorker
	{
		public static T LoadJson<T>( string json )
		{
			return JsonConvert.DeserializeObject<T>( json );
		}

		public static string DumpJson( object obj )
		{
			return JsonConvert.SerializeObject( obj );
		}
	}
}
