/*
 * Carries a certificate id to CertificateIdChanged handlers, passed through as received.
 */
using System;

namespace Admin.Components.StatusReceiving
{
    public class CertificateIdEventArgs : EventArgs
    {
        public CertificateIdEventArgs(string certificateId)
        {
            this.CertificateId = certificateId;
        }

        public string CertificateId { get; }
    }
}
