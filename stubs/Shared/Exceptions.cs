// Stand-in for the exceptions of the maker's shared package Weltetor.Wildcat.Shared, which no
// registry serves: only the members this library calls, each keeping what it is given.
using System;
using System.Net;

namespace Weltetor.Wildcat.Shared.Exceptions;

public class RequestException(HttpStatusCode statusCode, string message, object? additionalData = null) : Exception(message)
{
    public HttpStatusCode StatusCode { get; } = statusCode;

    public object? AdditionalData { get; } = additionalData;
}

public class BadRequestException(Guid errorCode, string message, object? additionalData)
    : RequestException(HttpStatusCode.BadRequest, message, additionalData)
{
    public Guid ErrorCode { get; } = errorCode;
}

public class UnauthorizedException(string message) : RequestException(HttpStatusCode.Unauthorized, message);

public class NotFoundException(Guid errorCode, string message) : RequestException(HttpStatusCode.NotFound, message)
{
    public Guid ErrorCode { get; } = errorCode;
}

public class LockedException(Guid objectId, Type objectType, TimeSpan timeout)
    : RequestException(HttpStatusCode.Locked, $"{objectType.Name} {objectId} is locked for {timeout}.")
{
    public Guid ObjectId { get; } = objectId;

    public Type ObjectType { get; } = objectType;

    public TimeSpan Timeout { get; } = timeout;
}
