namespace DeviceManagerServer.Postgres;

/// <summary>
/// Project marker so the migrations assembly can be discovered.
/// </summary>
public class Marker;
