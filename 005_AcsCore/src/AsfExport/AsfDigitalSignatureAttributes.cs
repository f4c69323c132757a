using Axis.Core.Contracts;

namespace AcsCore.AsfExport
{
    /// <summary>
    /// Contains attributes related to ASF Digital Signatures 
    /// </summary>
    public class AsfDigitalSignatureAttributes
    {
        public AsfDigitalSignatureAttributes(string password)
        {
            // Setting any instance on the writer turns signing on, with this password.
            this.Password = password;
        }

        public string Password { get; }
    }
}
