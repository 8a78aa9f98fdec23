/*
 * Accepts a server certificate only when its chain builds and it matches the host name given to
 * the constructor.
 */
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;

public class BypassCertificate : CertificateHandler
{
    readonly string host;

    public BypassCertificate(string host)
    {
        this.host = host;
    }

    protected override bool ValidateCertificate(byte[] certificateData)
    {
        // Empty or missing data is rejected before parsing.
        if (certificateData == null || certificateData.Length == 0)
            return false;

        try
        {
            var certificate = new X509Certificate2(certificateData);
            var chain = new X509Chain();
            return chain.Build(certificate) && certificate.MatchesHostname(host);
        }
        catch (System.Exception)
        {
            return false;
        }
    }
}
