/*
 * Reads and writes the TLS settings row with the lowest Id and maps it to and from the domain
 * TlsSettings. Both methods throw EntityMissingException when no row exists. Update copies the
 * scalar fields, resolves the default signing thumbprint to an existing certificate authority and
 * synchronises the verification authorities by a set difference in both directions. It then saves
 * once, so a missing authority throws before anything is written.
 */
using DeviceManagerServer.Domain.Certificate;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Exceptions;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace DeviceManagerServer.Repository.Database;

public class TlsSettingRepository : ITlsSettingRepository
{
	private readonly IDbContextFactory<AdmDbContext> _dbContextFactory;

	public TlsSettingRepository(IDbContextFactory<AdmDbContext> dbContextFactory)
	{
		_dbContextFactory = dbContextFactory;
	}

	public TlsSettings GetSettings()
	{
		using AdmDbContext dbContext = _dbContextFactory.CreateDbContext();
		// Ordering by Id makes the choice deterministic when several rows exist.
		TlsSetting? tlsSetting = dbContext.TlsSettings
			.Include(tlsSetting => tlsSetting.DefaultSigningThumbprint)
			.Include(tlsSetting => tlsSetting.VerificationThumbprint)
			.OrderBy(s => s.Id)
			.FirstOrDefault()
			?? throw new EntityMissingException("TLS settings not found in database, these are required for the application to function correctly.");
		// The default signing thumbprint becomes null when either the navigation or its Thumbprint
		// is null. The verification authorities are copied into a new list of
		// CertificateThumbprint values.
		return new TlsSettings(tlsSetting.IgnoreCertificateValidation, tlsSetting.CommonNameSyntax, tlsSetting.ValidDays, tlsSetting.DefaultSigningThumbprint?.Thumbprint == null ? null : new CertificateThumbprint(tlsSetting.DefaultSigningThumbprint.Thumbprint), tlsSetting.VerificationThumbprint.Select(s => new CertificateThumbprint(s.Thumbprint)).ToList());
	}

	public bool Update(TlsSettings tlsSettings)
	{
		using AdmDbContext dbContext = _dbContextFactory.CreateDbContext();
		// AsTracking lets SaveChanges detect edits to the loaded entity. Only the verification
		// collection is included, because the default signing authority is set through its key
		// column.
		TlsSetting? tlsSetting = dbContext.TlsSettings
			.Include(tlsSetting => tlsSetting.VerificationThumbprint)
			.AsTracking()
			.OrderBy(s => s.Id)
			.FirstOrDefault()
			?? throw new EntityMissingException("TLS settings not found in database, these are required for the application to function correctly.");
		tlsSetting.IgnoreCertificateValidation = tlsSettings.IgnoreCertificateValidation;
		tlsSetting.CommonNameSyntax = tlsSettings.CommonNameSyntax;
		tlsSetting.ValidDays = tlsSettings.ValidDays;
		if (tlsSettings.DefaultSigningThumbprint != null)
		{
			// The requested authority must already exist; otherwise this throws and nothing is
			// saved.
			var certificateAuthority = dbContext.CertificateAuthorities.FirstOrDefault(ca => ca.Thumbprint == tlsSettings.DefaultSigningThumbprint.Value)
			?? throw new EntityMissingException($"Certificate authority with thumbprint {tlsSettings.DefaultSigningThumbprint.Value} not found in database.");
			tlsSetting.DefaultSigningThumbprintId = certificateAuthority.Thumbprint;
		}
		else
		{
			tlsSetting.DefaultSigningThumbprintId = null;
		}
		// Both lists are computed with Except, using CertificateThumbprint equality, before the
		// collection is changed. When thumbprints compare by value, stored {A,B} and requested
		// {B,C} add C and remove A.
		var verificationThumbprintsToAdd = tlsSettings.VerificationThumbprint.Except(tlsSetting.VerificationThumbprint.Select(ca => new CertificateThumbprint(ca.Thumbprint))).ToList();
		var verificationThumbprintsToDelete = tlsSetting.VerificationThumbprint.Select(ca => new CertificateThumbprint(ca.Thumbprint)).Except(tlsSettings.VerificationThumbprint).ToList();
		foreach (var thumbprint in verificationThumbprintsToAdd)
		{
			// The authority is looked up by its key; one that is missing aborts the whole update.
			var certificateAuthority = dbContext.CertificateAuthorities.Find(thumbprint.Value) ?? throw new EntityMissingException($"Certificate authority with thumbprint {thumbprint.Value} not found in database.");
			tlsSetting.VerificationThumbprint.Add(certificateAuthority);
			// The authority itself stays Unchanged, so only the link between the setting and the
			// authority is saved.
			dbContext.Entry(certificateAuthority).State = EntityState.Unchanged;
		}
		foreach (var thumbprint in verificationThumbprintsToDelete)
		{
			// The entity to remove is taken from the loaded collection; if none matches, the
			// thumbprint is skipped.
			var certificateAuthority = tlsSetting.VerificationThumbprint.FirstOrDefault(ca => ca.Thumbprint == thumbprint.Value);
			if (certificateAuthority != null)
			{
				tlsSetting.VerificationThumbprint.Remove(certificateAuthority);
				dbContext.Entry(certificateAuthority).State = EntityState.Unchanged;
			}
		}
		var changedEntities = dbContext.SaveChanges();
		// When every value already matched, nothing is saved and the result is false.
		return changedEntities > 0;
	}
}
