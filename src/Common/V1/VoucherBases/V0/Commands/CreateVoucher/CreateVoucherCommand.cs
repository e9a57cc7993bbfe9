/*
 * Requests a voucher from a basis; the outlet is field 1, though the client takes the basis id
 * first.
 */
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Commands.CreateVoucher;

[ProtoContract(SkipConstructor = true)]
public record CreateVoucherCommand([property: ProtoMember(1)] Guid OutletId, [property: ProtoMember(2)] Guid VoucherBasisId);
