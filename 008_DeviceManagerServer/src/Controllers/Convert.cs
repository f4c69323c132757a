/*
 * Maps device models between API DTOs and entities in both directions, keeping the support data
 * and its sync flag consistent across a round trip.
 */
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers;

public static class Convert
{
	public static DeviceModel ToDeviceModel(this DeviceModelDto dto)
	{
		return new DeviceModel
		{
			Id = dto.CoreInfo.Id,
			Name = dto.CoreInfo.Name,
			ApiProvidedId = dto.CoreInfo.ApiProvidedId,
			IsSupportInfoSynced = (dto.SupportInfo != null),
			EndOfLife = dto.SupportInfo?.EndOfLife,
			EndOfSupport = dto.SupportInfo?.EndOfSupport,
			EndOfSoftwareSupport = dto.SupportInfo?.EndOfSoftwareSupport,
			Replacements = dto.SupportInfo?.Replacements.Select(x => new DeviceModel
			{
				Id = x.Id,
				Name = x.Name,
				ApiProvidedId = x.ApiProvidedId,
			}).ToList() ?? [],
		};
	}
	public static DeviceModelDto ToDeviceModelDto(this DeviceModel d)
	{
		return new DeviceModelDto
		{
			CoreInfo = new()
			{
				Id = d.Id,
				Name = d.Name ?? "",
				ApiProvidedId = d.ApiProvidedId
			},
			SupportInfo = d.IsSupportInfoSynced ? new()
			{
				EndOfLife = d.EndOfLife,
				EndOfSupport = d.EndOfSupport,
				EndOfSoftwareSupport = d.EndOfSoftwareSupport,
				Replacements = d.Replacements.Select(r => new DeviceModelCoreInfoDto
				{
					Id = r.Id,
					Name = r.Name,
					ApiProvidedId = r.ApiProvidedId
				}).ToList()
			} : null
		};
	}
}
