/*
 * Reads one registry value under a root key and subkey path and returns it as a string.
 */
using Microsoft.Win32;

namespace Chartplanner.Helper.Utils.Registery
{
  public static class GetRegistryKeyValue
  {
    /// <summary>
    /// get key value form registery
    /// </summary>
    /// <param name="rootRegistery">like Registry.LocalMachine</param>
    /// <param name="subKeyPath">\DISPLAY</param>
    /// <param name="valueName">ConnectionMode</param>
    /// <returns></returns>
    public static string Get(RegistryKey rootRegistery, string subKeyPath, string valueName)
    {
      try
      {
        using (var sk = rootRegistery.OpenSubKey(subKeyPath))
        {
          object value = null;
          // A missing subkey or value yields null. Any exception yields an empty string, including
          // the failed cast of a value that is not a string.
          if (sk != null)
          {
            value = sk.GetValue(valueName);
            sk.Close();
          }
          return (string)value;
        }
      }
      catch
      {
        return string.Empty;
      }
    }
  }
}
