/*
 * Asks for one basis's sales start date, using Id and OutletId like DetailVoucherBasisQuery.
 */
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.DetailSalesStartDate;

[ProtoContract(SkipConstructor = true)]
public record DetailSalesStartDateQuery([property: ProtoMember(1)] Guid Id, [property: ProtoMember(2)] Guid OutletId);
