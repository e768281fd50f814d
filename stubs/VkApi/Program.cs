// Stand-in for the VK servers the plug-in talks to: the OAuth server (oauth.vk.com: /authorize, /blank.html), the API
// server (api.vk.com: /method/NAME), the wall photo upload server and the avatar host. One HttpListener on
// http://127.0.0.1:PORT/ only (`dotnet run --project stubs/VkApi -- PORT`); the state lives in memory (VkWorld).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace VkApi
{
	public static class Program
	{
		private static readonly JsonSerializerOptions sJsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		private static byte[] sAvatar;

		public static int Main( string[] args )
		{
			int port;
			if ( args.Length != 1 || !int.TryParse( args[ 0 ], out port ) || port < 1 || port > 65535 )
			{
				Console.Error.WriteLine( "usage: VkApi PORT" );
				return 2;
			}
			string baseUrl = "http://127.0.0.1:" + port + "/";
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add( baseUrl );
			listener.Start();
			VkWorld world = new VkWorld( baseUrl.TrimEnd( '/' ) );
			sAvatar = BlankPng( 200, 200 );
			Console.WriteLine( "VkApi listening on " + baseUrl );
			// Requests are handled one at a time on this thread, so a slow upload holds up every
			// other call, which the real servers would serve side by side.
			while ( true )
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Handle( world, context );
				}
				catch ( Exception e )
				{
					Console.Error.WriteLine( e );
					try
					{
						Reply( context, 500, "text/plain", Encoding.UTF8.GetBytes( e.Message ) );
					}
					catch ( Exception )
					{
						// the client has gone; the server goes on
					}
				}
			}
		}

		private static void Handle( VkWorld world, HttpListenerContext context )
		{
			HttpListenerRequest request = context.Request;
			string rawUrl = request.RawUrl;
			int queryAt = rawUrl.IndexOf( '?' );
			string path = Uri.UnescapeDataString( queryAt < 0 ? rawUrl : rawUrl.Substring( 0, queryAt ) );
			Dictionary<string, string> args = ParsePairs( queryAt < 0 ? string.Empty : rawUrl.Substring( queryAt + 1 ) );
			byte[] body = ReadBody( request );

			// The redirect with a new token comes back at once: no sign-in or consent page is
			// shown, as oauth.vk.com would show one.
			if ( path == "/authorize" )
			{
				string error;
				string location = world.IssueToken( args, out error );
				if ( location == null )
				{
					JsonObject json = new JsonObject { [ "error" ] = "invalid_request", [ "error_description" ] = error };
					Reply( context, 400, "application/json", ToBytes( json ) );
					return;
				}
				context.Response.RedirectLocation = location;
				Reply( context, 302, "text/plain", Encoding.UTF8.GetBytes( location ) );
			}
			else if ( path.StartsWith( "/method/" ) )
			{
				string contentType = request.ContentType ?? string.Empty;
				if ( request.HttpMethod == "POST" && contentType.StartsWith( "application/x-www-form-urlencoded" ) )
				{
					foreach ( KeyValuePair<string, string> pair in ParsePairs( Encoding.UTF8.GetString( body ) ) )
						args[ pair.Key ] = pair.Value;
				}
				// Any HTTP method reaches the API, and every answer gets status 200, as VK's API
				// gives, with an error carried in the JSON.
				Reply( context, 200, "application/json", ToBytes( world.Call( path.Substring( "/method/".Length ), args ) ) );
			}
			else if ( path == "/upload" && request.HttpMethod == "POST" )
			{
				string server;
				args.TryGetValue( "server", out server );
				JsonObject json = world.Upload( server, ReadFormFile( request.ContentType, body, "photo" ) );
				Reply( context, json.ContainsKey( "error" ) ? 400 : 200, "application/json", ToBytes( json ) );
			}
			else if ( path.StartsWith( "/photo/" ) && path.EndsWith( "_200.png" ) && world.HasUser( path.Substring( "/photo/".Length ).Split( '_' )[ 0 ] ) )
			{
				// Every known user gets the same blank white 200 by 200 PNG, not a picture of
				// their own.
				Reply( context, 200, "image/png", sAvatar );
			}
			else if ( path == "/blank.html" )
			{
				Reply( context, 200, "text/html", Encoding.UTF8.GetBytes( "<html><body></body></html>" ) );
			}
			else
			{
				Reply( context, 404, "text/plain", Encoding.UTF8.GetBytes( "not found: " + path ) );
			}
		}

		private static void Reply( HttpListenerContext context, int status, string contentType, byte[] content )
		{
			HttpListenerResponse response = context.Response;
			response.StatusCode = status;
			response.ContentType = contentType == "image/png" ? contentType : contentType + "; charset=utf-8";
			response.ContentLength64 = content.Length;
			response.OutputStream.Write( content, 0, content.Length );
			response.Close();
		}

		private static byte[] ToBytes( JsonNode json )
		{
			return Encoding.UTF8.GetBytes( json.ToJsonString( sJsonOptions ) );
		}

		private static byte[] ReadBody( HttpListenerRequest request )
		{
			MemoryStream body = new MemoryStream();
			if ( request.HasEntityBody )
				request.InputStream.CopyTo( body );
			return body.ToArray();
		}

		// "a=1&b=x%20y" as a query string or a urlencoded form body; a repeated key keeps its last value.
		private static Dictionary<string, string> ParsePairs( string text )
		{
			Dictionary<string, string> pairs = new Dictionary<string, string>();
			foreach ( string item in text.Split( '&', StringSplitOptions.RemoveEmptyEntries ) )
			{
				int eq = item.IndexOf( '=' );
				string key = WebUtility.UrlDecode( eq < 0 ? item : item.Substring( 0, eq ) );
				pairs[ key ] = eq < 0 ? string.Empty : WebUtility.UrlDecode( item.Substring( eq + 1 ) );
			}
			return pairs;
		}

		// The bytes of the multipart/form-data field named field, or null where the form has none.
		private static byte[] ReadFormFile( string contentType, byte[] body, string field )
		{
			Match boundary = Regex.Match( contentType ?? string.Empty, "boundary=\"?([^\";]+)\"?" );
			if ( !boundary.Success )
				return null;
			byte[] marker = Encoding.ASCII.GetBytes( "--" + boundary.Groups[ 1 ].Value );
			byte[] headersEnd = Encoding.ASCII.GetBytes( "\r\n\r\n" );
			Regex fieldName = new Regex( "(^|[;\\s])name=\"?" + Regex.Escape( field ) + "(\"|;|\\r|$)", RegexOptions.Multiline );
			int start = body.AsSpan().IndexOf( marker );
			while ( start >= 0 )
			{
				int partStart = start + marker.Length;
				int next = body.AsSpan( partStart ).IndexOf( marker );
				int headersAt = body.AsSpan( partStart ).IndexOf( headersEnd );
				if ( next < 0 || headersAt < 0 || headersAt > next )
					return null;
				string headers = Encoding.UTF8.GetString( body, partStart, headersAt );
				if ( fieldName.IsMatch( headers ) )
					return body.AsSpan( partStart + headersAt + 4, next - headersAt - 4 - 2 ).ToArray();
				start = partStart + next;
			}
			return null;
		}

		// A valid white 8-bit grayscale PNG of the given size.
		private static byte[] BlankPng( int width, int height )
		{
			MemoryStream pixels = new MemoryStream();
			using ( ZLibStream zlib = new ZLibStream( pixels, CompressionLevel.Optimal, true ) )
			{
				byte[] row = new byte[ 1 + width ];
				Array.Fill( row, (byte)255, 1, width );
				for ( int y = 0; y < height; y++ )
					zlib.Write( row, 0, row.Length );
			}
			byte[] header = new byte[ 13 ];
			BinaryPrimitives.WriteInt32BigEndian( header.AsSpan( 0 ), width );
			BinaryPrimitives.WriteInt32BigEndian( header.AsSpan( 4 ), height );
			header[ 8 ] = 8;
			MemoryStream png = new MemoryStream();
			png.Write( new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 } );
			WriteChunk( png, "IHDR", header );
			WriteChunk( png, "IDAT", pixels.ToArray() );
			WriteChunk( png, "IEND", new byte[ 0 ] );
			return png.ToArray();
		}

		private static void WriteChunk( Stream png, string type, byte[] data )
		{
			byte[] chunk = new byte[ 4 + data.Length ];
			Encoding.ASCII.GetBytes( type, 0, 4, chunk, 0 );
			data.CopyTo( chunk, 4 );
			byte[] number = new byte[ 4 ];
			BinaryPrimitives.WriteInt32BigEndian( number, data.Length );
			png.Write( number );
			png.Write( chunk );
			BinaryPrimitives.WriteUInt32BigEndian( number, Crc32( chunk ) );
			png.Write( number );
		}

		private static uint Crc32( byte[] data )
		{
			uint crc = 0xFFFFFFFF;
			foreach ( byte b in data )
			{
				crc ^= b;
				for ( int bit = 0; bit < 8; bit++ )
					crc = ( crc & 1 ) != 0 ? ( crc >> 1 ) ^ 0xEDB88320 : crc >> 1;
			}
			return ~crc;
		}
	}
}
