/*
 * Declares a public class with no fields, properties or methods.
 */
using DeviceManagerServer.Models;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Sqlite
{
    public class Marker
    {
    }
}
