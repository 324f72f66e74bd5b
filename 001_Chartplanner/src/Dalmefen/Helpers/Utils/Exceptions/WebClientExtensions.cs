/*
 * Extension helpers for reading HTTP results. The two WebClient methods use reflection to read the
 * client's last response from a non-public field and return its status code or description. The
 * third reads the body of the response attached to a WebException.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace Dalmefen.Helpers.Utils.Exceptions
{
  public static class WebClientExtensions
  {
    public static int GetStatusCode( this WebClient client )
    {
      // The lookup asks for a non-public instance field by name; if the WebClient type has no such
      // field it returns null, and control falls through to the throw.
      FieldInfo responseField = client.GetType().GetField( "m_WebResponse", BindingFlags.Instance | BindingFlags.NonPublic );
      if ( responseField != null )
      {
        if ( responseField.GetValue( client ) is HttpWebResponse response )
          return (int)response.StatusCode;
      }
      // Also reached when the field holds null or a response that is not an HttpWebResponse.
      throw new Exception( "Cannot find status of WebClient" );
    }

    public static string GetStatusDescription( this WebClient client )
    {
      FieldInfo responseField = client.GetType().GetField( "m_WebResponse", BindingFlags.Instance | BindingFlags.NonPublic );
      if ( responseField != null )
      {
        if ( responseField.GetValue( client ) is HttpWebResponse response )
          return response.StatusDescription;
      }
      throw new Exception( "Cannot find status description of WebClient" );
    }

    public static string GetResponse( this WebException ex )
    {
      // A WebException that carries no response yields null, not an empty string.
      if ( ex.Response == null )
        return null;

      // The last argument leaves the response stream open after the reader is disposed, and where
      // the stream supports seeking the position is restored so the body can be read again.
      using ( StreamReader r = new StreamReader( ex.Response.GetResponseStream(), Encoding.UTF8, true, 8192, true ) )
      {
        var position = r.BaseStream.CanSeek ? r.BaseStream.Position : 0;
        var data = r.ReadToEnd();
        if ( r.BaseStream.CanSeek )
          r.BaseStream.Seek( position, SeekOrigin.Begin );
        return data;
      }
    }
  }
}
