// Stands in for the public certificate authorities: a CA made at start (its certificate is the
// PEM file the app trusts through SSL_CERT_FILE) that issues a leaf certificate per served host.
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace MySites.Stubs.Web
{
    internal sealed class CertificateAuthority
    {
        private readonly X509Certificate2 _authority;
        private readonly ConcurrentDictionary<string, X509Certificate2> _issued = new ConcurrentDictionary<string, X509Certificate2>();
        private readonly DateTimeOffset _notBefore = DateTimeOffset.UtcNow.AddDays(-1);
        private readonly DateTimeOffset _notAfter = DateTimeOffset.UtcNow.AddYears(1);

        public CertificateAuthority()
        {
            var request = new CertificateRequest("CN=MySites stand-in web CA", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            _authority = request.CreateSelfSigned(_notBefore, _notAfter);
        }

        public string Pem
        {
            get { return _authority.ExportCertificatePem(); }
        }

        public X509Certificate2 CertificateFor(string host)
        {
            return _issued.GetOrAdd(host, Issue);
        }

        private X509Certificate2 Issue(string host)
        {
            var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName(host);
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(_authority, true, false));
            using (var certificate = request.Create(_authority, _notBefore, _notAfter, RandomNumberGenerator.GetBytes(8)))
            {
                return certificate.CopyWithPrivateKey(key);
            }
        }
    }
}
