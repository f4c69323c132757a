namespace DeviceManagerServer.Repository.Database;

using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Repository.Encryption;
using DeviceManagerServer.Repository.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Net;

public class DeviceRepository : IDeviceRepository
{
    private readonly IDbContextFactory<AdmDbContext> _dbContextFactory;
    private readonly IStringEncryption _encryptor;
    private readonly ILogger<DeviceRepository> _logger;

    public DeviceRepository(IDbContextFactory<AdmDbContext> dbContextFactory, IStringEncryption encryptor, ILogger<DeviceRepository> logger)
    {
        this._dbContextFactory = dbContextFactory;
        this._encryptor = encryptor;
        this._logger = logger;
    }

    public async Task<IEnumerable<Device>> GetAsync(string? macAddress, string? address, int? port, ICollection<string>? deviceModels)
    {
        using var db = await this._dbContextFactory.CreateDbContextAsync();
        var query = db.Devices.AsQueryable();

        // Null and empty strings both mean "no filter" for MAC address and address.
        if (!string.IsNullOrEmpty(macAddress)) query = query.Where(x => x.Macaddress == macAddress);
        if (!string.IsNullOrEmpty(address)) query = query.Where(x => x.Address == address);
        // A port matches when it equals either the HTTP or the HTTPS port, whatever the device's
        // security mode.
        if (port.HasValue) query = query.Where(x => x.HttpPort == port || x.HttpsPort == port);
        // An empty model list means no model filter, not "match nothing"; devices with a null
        // model are excluded only when the filter applies.
        if (deviceModels?.Count > 0) query = query.Where(x => x.Model != null && deviceModels.Contains(x.Model));

        return await query
            .Include(d => d.DeviceNetworkSetting)
            .Include(d => d.DeviceCertificateSetting)
            .Include(d => d.VapixProperty)
            .Include(d => d.DeviceWarranty)
            .Include(t => t.DeviceTags)
            .ToListAsync();
    }

    public async Task<Device?> FindAsync(int id)
    {
        using var db = await this._dbContextFactory.CreateDbContextAsync();
        return await db.Devices
            .Where(d => d.DeviceId == id)
            .Include(d => d.DeviceNetworkSetting)
            .Include(d => d.DeviceCertificateSetting)
            .Include(d => d.VapixProperty)
            .Include(d => d.DeviceWarranty)
            .Include(t => t.DeviceTags)
            .FirstOrDefaultAsync();
    }

    public async Task<ICollection<Device>> FindRangeAsync(IEnumerable<int> deviceIds)
    {
        using var db = await this._dbContextFactory.CreateDbContextAsync();
        // Related settings are not loaded here, unlike GetAsync and FindAsync. An empty id list
        // yields an empty result.
        return await db.Devices.Where(d => deviceIds.Contains(d.DeviceId))
            .ToListAsync();
    }

    public async Task<Device> AddAsync(Device item)
    {
        using var dbContext = await this._dbContextFactory.CreateDbContextAsync();
        dbContext.Devices.Add(item);
        await dbContext.SaveChangesAsync();

        return item;
    }

    public async Task<bool> UpdateAsync(int id, Device item)
    {
        using var db = await this._dbContextFactory.CreateDbContextAsync();

        var existing = await db.Devices
            .AsNoTracking()
            .FirstOrDefaultAsync(d => d.DeviceId == id);

        if (existing is null)
        {
            return false;
        }

        // A value equal to the stored one is treated as already encrypted and kept, so re-sending
        // the stored ciphertext does not encrypt it twice; null also keeps the stored value, so a
        // credential cannot be cleared here.
        item.DeviceUsername = item.DeviceUsername is not null && item.DeviceUsername != existing.DeviceUsername
            ? this._encryptor.Encrypt(item.DeviceUsername)
            : existing.DeviceUsername;

        item.DevicePassword = item.DevicePassword is not null && item.DevicePassword != existing.DevicePassword
            ? this._encryptor.Encrypt(item.DevicePassword)
            : existing.DevicePassword;

        // The whole entity is marked modified, so every column is written from item; fields the
        // caller left unset overwrite the stored values rather than being skipped.
        db.Entry(item).State = EntityState.Modified;

        try
        {
            var saveResult = await db.SaveChangesAsync();
            return saveResult > 0;
        }
        catch (DbUpdateConcurrencyException) when (!Exists(id, db))
        {
            // If the device doesn't exist, we've essentially done a no-op.
            return false;
        }
    }

    /// <summary>
    /// Unlike UpdateAsync, credentials are written exactly as given, so the caller must pass values
    /// that are already encrypted or the stored ones will be unreadable by GetCredential.
    /// </summary>
    public async Task<bool> UpdateUnencryptedAsync(int id, Device item)
    {
        using var db = await this._dbContextFactory.CreateDbContextAsync();

        db.Entry(item).State = EntityState.Modified;

        try
        {
            var saveResult = await db.SaveChangesAsync();
            return saveResult > 0;
        }
        catch (DbUpdateConcurrencyException) when (!Exists(id, db))
        {
            // If the device doesn't exist, we've essentially done a no-op.
            return false;
        }
    }

    public async Task<bool> DeleteAsync(int id)
    {
        using var dbContext = await this._dbContextFactory.CreateDbContextAsync();
        // The delete runs directly in the database, bypassing the change tracker, so no entity is
        // loaded first; false means no row had that id.
        var result = await dbContext.Devices.AsQueryable()
            .Where(item => item.DeviceId == id)
            .ExecuteDeleteAsync();

        return result > 0;
    }

    public async Task<bool> DeleteRangeAsync(IEnumerable<int> deviceIds)
    {
        using var dbContext = await this._dbContextFactory.CreateDbContextAsync();
        var result = await dbContext.Devices.AsQueryable()
            .Where(device => deviceIds.Contains(device.DeviceId))
            .ExecuteDeleteAsync();

        // True when at least one row was deleted, so a partly matching id list still returns true.
        return result > 0;
    }

    public async Task<ConnectInfo?> GetConnectInfoAsync(DeviceId id)
    {
        // The related settings are loaded with the device even though only scalar columns are read
        // below.
        var device = await this.FindAsync(id.Value);

        if (device is null)
        {
            return null;
        }

        var scheme = GetHttpScheme(device.SecurityMode);
        var host = this.GetHost(device);
        var port = this.GetPort(device);

        return new ConnectInfo(scheme, host, port);
    }

    public NetworkCredential? GetCredential(Host host)
    {
        using var db = this._dbContextFactory.CreateDbContext();

        // The lookup is by address alone; if several devices share an address, whichever row the
        // database returns first supplies the credentials. This method is synchronous, unlike the
        // others.
        var device = db.Devices.FirstOrDefault(d => d.Address == host.Value);
        if (device == null) return null;

        // Username and password are both required; a device missing either makes this throw rather
        // than return a partial credential.
        var username = this.GetUsername(device);
        var password = this.GetPassword(device);

        return new NetworkCredential(username, password);
    }

    /// <summary>
    /// This runs on the same context whose save just failed, as a fresh query against the database.
    /// </summary>
    private static bool Exists(int id, AdmDbContext context)
        => context.Devices.Any(e => e.DeviceId == id);

    /// <summary>
    /// Returns the port used when communicating with the device.
    /// </summary>
    /// <param name="device">
    /// The device used to determine the port.
    /// </param>
    /// <returns>
    /// Either the HTTP or HTTPS port, depending on the device's security settings.
    /// </returns>
    /// <exception cref="EntityInvalidException">
    /// HTTP or HTTPS port is not provided, but HTTP or HTTPS is the requested security mode.
    /// </exception>
    private Port GetPort(Device device)
    {
        // The scheme decides which port column is read, so a device in HttpAndHttps mode uses
        // HttpPort even when HttpsPort is set.
        var securityMode = GetHttpScheme(device.SecurityMode);

        var port = securityMode switch
        {
            HttpScheme.Http => device.HttpPort,
            HttpScheme.Https => device.HttpsPort,
            _ => throw new ArgumentOutOfRangeException(nameof(device), securityMode, "Unexpected enum value"),
        };

        if (port is not null)
        {
            return new Port(port.Value);
        }

        // Reached only when the port column for the chosen scheme is null; the error names that
        // column so the caller knows which field to fill in.
        switch (securityMode)
        {
            case HttpScheme.Http:
                _logger.HttpPortMissing(new DeviceId(device.DeviceId));
                throw new EntityInvalidException("HTTP_PORT", new DeviceId(device.DeviceId));

            case HttpScheme.Https:
                _logger.HttpsPortMissing(new DeviceId(device.DeviceId));
                throw new EntityInvalidException("HTTPS_PORT", new DeviceId(device.DeviceId));

            default:
                throw new ArgumentOutOfRangeException(nameof(device), securityMode, "Unexpected enum value");
        }
    }

    /// <summary>
    /// Returns the host that's used when communicating with the device.
    /// </summary>
    /// <param name="device">
    /// The device used to determine the host.
    /// </param>
    /// <returns>
    /// The device's host.
    /// </returns>
    /// <exception cref="EntityInvalidException">
    /// The address is not a valid host.
    /// </exception>
    private Host GetHost(Device device)
    {
        try
        {
            // The Host constructor rejects a malformed address with ArgumentException, which is
            // turned into an entity error naming the address column.
            return new Host(device.Address);
        }
        catch (ArgumentException)
        {
            _logger.InvalidAddressFormat(device.Address, new DeviceId(device.DeviceId));
            throw new EntityInvalidException("ADDRESS", new DeviceId(device.DeviceId));
        }
    }

    /// <summary>
    /// Returns the device's username after decrypting it.
    /// </summary>
    /// <param name="device">
    /// The device to get the username from.
    /// </param>
    /// <returns>
    /// The username.
    /// </returns>
    /// <exception cref="EntityInvalidException">
    /// The username is not set.
    /// </exception>
    private string GetUsername(Device device)
    {
        if (device.DeviceUsername is null)
        {
            _logger.LogUsernameMissing(new DeviceId(device.DeviceId));
            throw new EntityInvalidException("DEVICE_USERNAME", new DeviceId(device.DeviceId));
        }
        return this._encryptor.Decrypt(device.DeviceUsername);
    }

    /// <summary>
    /// Returns the device's password after decrypting it.
    /// </summary>
    /// <param name="device">
    /// The device to get the password from.
    /// </param>
    /// <returns>
    /// The password.
    /// </returns>
    /// <exception cref="EntityInvalidException">
    /// The password is not set.
    /// </exception>
    private string GetPassword(Device device)
    {
        if (device.DevicePassword is null)
        {
            _logger.LogPasswordMissing(new DeviceId(device.DeviceId));
            throw new EntityInvalidException("DEVICE_PASSWORD", new DeviceId(device.DeviceId));
        }
        return this._encryptor.Decrypt(device.DevicePassword);
    }

    private static HttpScheme GetHttpScheme(int? securityMode)
    {
        // A device with no security mode is reached over HTTPS.
        if (securityMode is null) return HttpScheme.Https;

        // Both HttpBasic and HttpDigest select plain HTTP; every other value, including ones outside
        // the enum, selects HTTPS.
        return (SecurityMode)securityMode.Value switch
        {
            SecurityMode.HttpBasic or SecurityMode.HttpDigest => HttpScheme.Http,
            _ => HttpScheme.Https,
        };
    }
}
