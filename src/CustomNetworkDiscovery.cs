using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Discovery that passes on the sender address with its IPv6-mapped prefix removed, for use as a
/// plain IPv4 address.
/// </summary>
public class CustomNetworkDiscovery : NetworkDiscovery
{
  public event Action<string, string> OnReceivedHostData = (a,b) => {};

  public override void OnReceivedBroadcast(string fromAddress, string data)
  {
    var regex = new Regex(":+[0123456789abcdefABCDEF]*:+", RegexOptions.CultureInvariant);
    var ipAddress = regex.Replace(fromAddress, string.Empty);

    OnReceivedHostData(ipAddress, data);
  }
}
