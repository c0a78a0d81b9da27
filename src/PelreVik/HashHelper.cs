using System;
using System.Text;

namespace PelreVik
{
	public static class HashHelper
	{
		// 32 lowercase hex characters of MD5 over text followed by key (UTF-8).
		public static string MD5( string text, string key )
		{
			byte[] hash = System.Security.Cryptography.MD5.HashData( Encoding.UTF8.GetBytes( text + key ) );
			return Convert.ToHexStringLower( hash );
		}
	}
}
