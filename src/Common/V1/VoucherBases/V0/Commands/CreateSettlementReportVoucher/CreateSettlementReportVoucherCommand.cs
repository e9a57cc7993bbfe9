/*
 * Requests a voucher for an outlet's settlement report, using protobuf field numbers 1 and 2.
 */
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Commands.CreateSettlementReportVoucher;

[ProtoContract(SkipConstructor = true)]
public record CreateSettlementReportVoucherCommand([property: ProtoMember(1)] Guid OutletId, [property: ProtoMember(2)] Guid SettlementReportId);
