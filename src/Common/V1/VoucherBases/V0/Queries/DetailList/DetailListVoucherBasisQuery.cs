using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.DetailList;

/// <summary>
/// The tags are wire numbers; an absent date reads as DateTime.MinValue.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record DetailListVoucherBasisQuery([property: ProtoMember(1)] Guid OutletId, [property: ProtoMember(2)] DateTime PublishedStartDate, [property: ProtoMember(3)] DateTime PublishedEndDate);
