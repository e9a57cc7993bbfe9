/*
 * Carries only the sales start date, as protobuf field 1.
 */
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.DetailSalesStartDate;

[ProtoContract(SkipConstructor = true)]
public record DetailSalesStartDateResponse([property: ProtoMember(1)] DateTime SalesStartDate);
