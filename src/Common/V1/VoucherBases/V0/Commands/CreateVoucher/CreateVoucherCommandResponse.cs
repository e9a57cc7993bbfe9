/*
 * Returns the new voucher's id as a Guid in protobuf field 1.
 */
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Commands.CreateVoucher;

[ProtoContract(SkipConstructor = true)]
public record CreateVoucherCommandResponse([property: ProtoMember(1)] Guid VoucherId);
