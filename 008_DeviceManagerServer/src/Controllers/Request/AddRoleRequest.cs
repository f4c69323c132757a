/*
 * Request body naming one role; model validation requires a name of 1 to 256 characters.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;

namespace DeviceManagerServer.Controllers.Request
{ 
    public sealed class AddRoleRequest
    {
        [Required]
        [StringLength(256, MinimumLength = 1)]
        public required string Role { get; set; }
    }
}
