/*
 * Entity Framework repository for VAPIX property rows tied to devices. Reads return stored
 * entities, and adding copies a DTO field by field into a new entity. Update, delete and the
 * existence check match on DeviceId. A save failure is turned into null or false only when the
 * existing rows explain it; every other failure is rethrown.
 */
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class VapixPropertiesRepository : IVapixPropertiesRepository
{
    private readonly AdmDbContext _context;

    public VapixPropertiesRepository(AdmDbContext dbContext)
    {
        _context = dbContext;
    }

    public async Task<IEnumerable<VapixProperty>> GetAsync()
    {
        var vapixProperties = await _context.Vapixproperties.ToListAsync();

        return vapixProperties;
    }

    public async Task<VapixProperty?> FindAsync(int id)
    {
        var vapixProperties = await _context.Vapixproperties.FindAsync(id);

        return vapixProperties;
    }

    public async Task<VapixProperty?> AddAsync(VapixPropertyDto item)
    {
        // Each entity column is copied from the DTO here, so a field added to both types is not
        // stored unless it is also assigned in this initializer.
        var vapixPropertyDb = new VapixProperty()
        {
            DeviceId = item.DeviceId,
            HardwareId = item.Hardwareid,
            Architecture = item.Architecture,
            HttpApiVersionText = item.Httpapiversiontext,
            EmbeddedDevelopmentVersionText = item.Embeddeddevelopmentversiontext,
            HasMetadataApplication = item.Hasmetadataapplication,
            HasMetadataStreamingText = item.Hasmetadatastreamingtext,
            HasOnvifText = item.Hasonviftext,
            RecordingDefaultDiskId = item.Recordingdefaultdiskid,
            MotionText = item.Motiontext,
            UpnpFriendlyName = item.Upnpfriendlyname,
            ImageSourceMotionDetectionText = item.Imagesourcemotiondetectiontext,
            ImageMotionDetectionText = item.Imagemotiondetectiontext,
            HasFailoverRecordingText = item.Hasfailoverrecordingtext
        };


        _context.Vapixproperties.Add(vapixPropertyDb);

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateException)
        {
            // After a failed insert, an existing row with the same DeviceId is treated as a
            // duplicate and reported as null; any other cause rethrows.
            if (Exists(vapixPropertyDb.DeviceId))
            {
                return null;
            }

            throw;
        }

        return vapixPropertyDb;
    }

    public async Task<bool> UpdateAsync(int id, VapixProperty item)
    {
        // Attaches the caller's entity as fully modified, so every column is overwritten with its
        // values.
        _context.Entry(item).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // A concurrency error with no matching row means the device is gone and is reported as
            // false; otherwise the error is rethrown.
            if (!Exists(id))
            {
                return false;
            }

            throw;
        }

        return true;
    }

    public async Task<bool> DeleteAsync(int id)
    {
        // Deletes directly in the database without SaveChanges and returns true only if at least
        // one row matched.
        var numberAffected = await _context.Vapixproperties
            .Where(item => item.DeviceId == id).ExecuteDeleteAsync();
        return numberAffected > 0;
    }

    private bool Exists(int? id)
    {
        return _context.Vapixproperties.Any(e => e.DeviceId == id);
    }
}
