/*
 * Error details the server sends as JSON in a trailer, read when gRPC failures are mapped to
 * exceptions.
 */
using System;

namespace Weltetor.Wildcat.Voucher.Communication.Client;

public class ExceptionModel
{
    public Guid ErrorCode { get; set; }
    public string Message { get; set; }
    public object AdditionalData { get; set; }
    public Guid ObjectId { get; set; }
    public Type? ObjectType { get; set; }
    public TimeSpan? Timeout { get; set; }
}
