/*
 * Message-only exception the certificate client throws for device faults and unreadable replies.
 */
using System;

namespace DeviceManagerServer.DeviceCommunication.Service.Certificate;

public class DeviceCertificateException(string message) : Exception(message);
