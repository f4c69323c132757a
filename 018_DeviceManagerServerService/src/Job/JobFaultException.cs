/*
 * Exception that carries a JobError and uses its description as the exception message.
 */
using DeviceManagerServer.Domain.Job;
using System;

namespace DeviceManagerServer.Service.Job;

public class JobFaultException : Exception
{
    public JobError JobError { get; }

    public JobFaultException(JobError jobError) : base(jobError.Description)
    {
        JobError = jobError;
    }
}
