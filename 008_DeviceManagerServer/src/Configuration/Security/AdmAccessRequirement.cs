/*
 * Empty authorization requirement; IdentityHandler and LocalAdminHandler decide when it succeeds.
 */
using Microsoft.AspNetCore.Authorization;

namespace DeviceManagerServer.Configuration.Security;

public class AdmAccessRequirement : IAuthorizationRequirement;
