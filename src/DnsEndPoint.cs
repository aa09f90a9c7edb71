using System;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Represents the DNS name of a remote host.
/// </summary>
public class DnsEndPoint : EndPoint
{
    private string m_Host;
    private int m_Port;
    private AddressFamily m_Family;

    /// <summary>
    /// Initializes a new instance of the <see cref="DnsEndPoint"/> class.
    /// </summary>
    /// <param name="_Host">The host.</param>
    /// <param name="_Port">The port.</param>
    public DnsEndPoint(string _Host, int _Port) 
        : this(_Host, _Port, AddressFamily.Unspecified)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DnsEndPoint"/> class.
    /// </summary>
    /// <param name="_Host">The host.</param>
    /// <param name="_Port">The port.</param>
    /// <param name="_AddressFamily">The address family.</param>
    public DnsEndPoint(string _Host, int _Port, AddressFamily _AddressFamily)
    {
        // The checks mirror the framework's DnsEndPoint: a non-empty host, a port within the
        // IPEndPoint range, and IPv4, IPv6 or an unspecified family.
        if (_Host == null)
            throw new ArgumentNullException("host");

        if (_Host.Length == 0)
            throw new ArgumentException("host");

        if (_Port < IPEndPoint.MinPort || _Port > IPEndPoint.MaxPort)
            throw new ArgumentOutOfRangeException("port");
        
        if (_AddressFamily != AddressFamily.InterNetwork && _AddressFamily != AddressFamily.InterNetworkV6 && _AddressFamily != AddressFamily.Unspecified)
            throw new ArgumentException("addressFamily");
    
        m_Host = _Host;
        m_Port = _Port;
        m_Family = _AddressFamily;
    }

    /// <summary>
    /// Gets the protocol addressing scheme used, as specified by <see cref="T:System.Net.Sockets.AddressFamily"/>.
    /// </summary>
    /// <value>
    /// One of the <see cref="T:System.Net.Sockets.AddressFamily"/> values.
    /// </value>
    public override AddressFamily AddressFamily
    {
        get
        {
            return m_Family;
        }
    }
    /// <summary>
    /// Gets the DNS name of the remote host.
    /// </summary>
    /// <value>
    /// The DNS name of the remote host.
    /// </value>
    public string Host
    {
        get
        {
            return m_Host;
        }
    }

    /// <summary>
    /// Gets the port number of the remote host.
    /// </summary>
    /// <value>
    /// The port number of the remote host.
    /// </value>
    public int Port
    {
        get
        {
            return m_Port;
        }
    }
    /// <summary>
    /// Determines whether the specified <see cref="System.Object"/>, is equal to this instance.
    /// </summary>
    /// <param name="comparand">The <see cref="System.Object"/> to compare with this instance.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(object comparand)
    {
        DnsEndPoint comparandAsDnsEndpoint = comparand as DnsEndPoint;
        if (comparandAsDnsEndpoint == null)
            return false;

        // The host comparison is ordinal and case-sensitive, while the hash ignores case.
        // Endpoints that are equal therefore always share a hash.
        return 
            m_Family == comparandAsDnsEndpoint.m_Family &&
            m_Port == comparandAsDnsEndpoint.m_Port &&
            m_Host == comparandAsDnsEndpoint.m_Host
            ;
    }
    /// <summary>
    /// Returns the hash code for this instance.
    /// </summary>
    /// <returns>
    /// A 32-bit signed integer that is the hash code for this instance.
    /// </returns>
    public override int GetHashCode()
    {
        // Example: family InterNetwork, host "a", port 80 hashes "InterNetwork/a:80".
        return StringComparer.InvariantCultureIgnoreCase.GetHashCode(ToString());
    }
    /// <summary>
    /// Returns a <see cref="System.String"/> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String"/> that represents this instance.
    /// </returns>
    public override string ToString()
    {
        return m_Family + "/" + m_Host + ":" + m_Port;
    }
}
