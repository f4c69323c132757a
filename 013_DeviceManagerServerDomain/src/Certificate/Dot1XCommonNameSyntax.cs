/*
 * Choices for the Dot1X certificate common name syntax; Ip is the default.
 */
namespace DeviceManagerServer.Domain.Certificate;

public enum Dot1XCommonNameSyntax
{
    Ip,
    Fqdn,
    EapIdentity
}
