// Stand-in for the correlation id provider of the maker's shared package Weltetor.Wildcat.Shared,
// which no registry serves: the interface the client reads, and a plain holder that callers hand in.
using System;

namespace Weltetor.Wildcat.Shared.Services;

public interface IXCorrelationIdProvider
{
    Guid? CorrelationId { get; }
}

public class XCorrelationIdProvider : IXCorrelationIdProvider
{
    public Guid? CorrelationId { get; set; }
}
