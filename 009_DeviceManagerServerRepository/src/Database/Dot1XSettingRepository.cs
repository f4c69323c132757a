/*
 * Maps the single Dot1X settings row, chosen as the one with the lowest Id, to and from the
 * Dot1XSettings domain type. Both methods throw EntityMissingException when no settings row
 * exists. GetSettings copies the scalar fields and turns the linked certificate authority entities
 * into CertificateThumbprint values. Update copies the scalars back and checks that each
 * thumbprint belongs to an existing certificate authority. It then syncs the verification
 * collection by set difference and saves.
 */
using DeviceManagerServer.Domain.Certificate;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Exceptions;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace DeviceManagerServer.Repository.Database
{
    /// <summary>
    /// Entity Framework Dot1X settings repository
    /// </summary>
    public class Dot1XSettingRepository : IDot1XSettingRepository
    {
        /// <summary>
        /// Access to the Dot1X Settings table
        /// </summary>
        private readonly AdmDbContext _dbContext;
        public Dot1XSettingRepository(AdmDbContext dbContext) => _dbContext = dbContext;

        /// <summary>
        /// Gets the Dot1XSettings object from the table
        /// </summary>
        /// <returns>The Dot1XSettings object</returns>
        public Dot1XSettings GetSettings()
        {
            // OrderBy(Id) makes FirstOrDefault pick the same row on every call when several exist.
            // The includes load the linked authorities that the thumbprint mapping below reads.
            var settings = _dbContext.Dot1XSettings
                    .Include(dot1XSetting => dot1XSetting.DefaultSigningThumbprint)
                    .Include(dot1XSetting => dot1XSetting.VerificationThumbprint)
                    .OrderBy(s => s.Id).FirstOrDefault() ?? throw new EntityMissingException(
                    "Dot1X settings not found in database, these are required for the application to function correctly.");

            // The signing thumbprint stays null when there is no linked authority or its
            // Thumbprint is null. The verification list is empty when no authorities are linked.
            return new Dot1XSettings(
                settings.EapolVersion,
                settings.EapIdentityType,
                settings.CustomEapIdentity,
                settings.CommonNameSyntax,
                settings.ValidDays,
                settings.DefaultSigningThumbprint?.Thumbprint == null ? null : new CertificateThumbprint(settings.DefaultSigningThumbprint.Thumbprint),
                settings.VerificationThumbprint.Select(s => new CertificateThumbprint(s.Thumbprint)).ToList());
        }

        /// <summary>
        /// Updates the Dot1XSettings object in the dbContext
        /// </summary>
        public bool Update(Dot1XSettings settings)
        {
            // AsTracking lets SaveChanges detect the edits below. Only the verification collection
            // is included, because the default signing link is written through its foreign key
            // alone.
            var entity = _dbContext.Dot1XSettings
                .AsTracking()
                .Include(dot1XSetting => dot1XSetting.VerificationThumbprint)
                .OrderBy(s => s.Id)
                .FirstOrDefault() ?? throw new EntityMissingException(
                    "Dot1X settings not found in database, these are required for the application to function correctly.");

            entity.EapIdentityType = settings.EapIdentityType;
            entity.EapolVersion = settings.EapolVersion;
            entity.CommonNameSyntax = settings.CommonNameSyntax;
            entity.ValidDays = settings.ValidDays;
            entity.CustomEapIdentity = settings.CustomEapIdentity;

            if (settings.DefaultSigningThumbprint != null)
            {
                // Find confirms the authority exists before its key is assigned. If it is missing,
                // the method throws before SaveChanges, so nothing is saved.
                var signingEntity = _dbContext.CertificateAuthorities.Find(settings.DefaultSigningThumbprint.Value) ?? throw new EntityMissingException(
                    $"Certificate authority with thumbprint {settings.DefaultSigningThumbprint.Value} not found in database.");
                entity.DefaultSigningThumbprintId = signingEntity.Thumbprint;
            }
            else
            {
                entity.DefaultSigningThumbprintId = null;
            }

            // Both diffs rely on CertificateThumbprint equality. For example, stored {A,B} and
            // requested {B,C} give addList {C} and removeList {A}.
            var addList = settings.VerificationThumbprint.Except(entity.VerificationThumbprint.Select(ca => new CertificateThumbprint(ca.Thumbprint))).ToList();
            var removeList = entity.VerificationThumbprint.Select(ca => new CertificateThumbprint(ca.Thumbprint)).Except(settings.VerificationThumbprint).ToList();

            foreach (var thumbprint in addList)
            {
                var newEntity = _dbContext.CertificateAuthorities.Find(thumbprint.Value) ?? throw new EntityMissingException(
                    $"Certificate authority with thumbprint {thumbprint.Value} not found in database.");
                entity.VerificationThumbprint.Add(newEntity);
                // Marking the authority Unchanged keeps EF from inserting it again, so only the
                // link row is added.
                _dbContext.Entry(newEntity).State = EntityState.Unchanged;
            }

            foreach (var thumbprint in removeList)
            {
                var removeEntity = entity.VerificationThumbprint.FirstOrDefault(ca => ca.Thumbprint == thumbprint.Value);
                if (removeEntity != null)
                {
                    entity.VerificationThumbprint.Remove(removeEntity);
                    // Removing it from the collection drops the link row only. Setting it to
                    // Unchanged leaves the authority record itself untouched.
                    _dbContext.Entry(removeEntity).State = EntityState.Unchanged;
                }
            }

            // The result is false when nothing was written, such as when the submitted settings
            // equal the stored ones.
            return _dbContext.SaveChanges() > 0;
        }
    }
}
