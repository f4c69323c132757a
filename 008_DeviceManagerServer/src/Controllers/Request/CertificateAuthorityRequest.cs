/*
 * Form data for uploading a certificate authority file; the uploaded file is required, while the
 * pass phrase defaults to empty.
 */
using System.ComponentModel.DataAnnotations;
using DeviceManagerServer.Domain.Certificate;
using Microsoft.AspNetCore.Http;

namespace DeviceManagerServer.Controllers.Request;

public class CertificateAuthorityRequest
{
    [DataType(DataType.Password)]
    public string PassPhrase { get; set; } = string.Empty;
    
    [Required]
    public required IFormFile FileContent { get; set; }
}
