using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.Detail;

/// <summary>
/// Also the element type of the list response, so tags 1 to 6 bind both calls.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record DetailVoucherBasisQueryResponse(
    [property: ProtoMember(1)] Guid Id,
    [property: ProtoMember(2)] Guid OutletId,
    [property: ProtoMember(3)] string Name,
    [property: ProtoMember(4)] DateTime PublishedStartDate,
    [property: ProtoMember(5)] DateTime PublishedEndDate,
    [property: ProtoMember(6)] DateTime SalesStartDate);
