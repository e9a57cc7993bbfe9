/*
 * Each of the five operations takes one protobuf message and returns one, so a protobuf-net.Grpc
 * client proxy and the server can share this interface. The optional CallContext carries request
 * headers and cancellation, and callers may leave it out.
 */
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Commands.CreateSettlementReportVoucher;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Commands.CreateVoucher;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.Detail;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.DetailList;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.DetailSalesStartDate;
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Configuration;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases;

/// <summary>
/// The voucher service's code-first gRPC contract for voucher bases.
/// </summary>
[Service]
public interface IVoucherBasesService
{
    /// <summary>
    /// In code-first gRPC the method names become the call names on the wire, so renaming one
    /// breaks peers built against the old name; the client exposes this operation as
    /// ListVoucherBasis.
    /// </summary>
    Task<DetailListVoucherBasisQueryResponse> GetVoucherBases(DetailListVoucherBasisQuery query, CallContext context = default);
    Task<DetailVoucherBasisQueryResponse> GetVoucherBasis(DetailVoucherBasisQuery query, CallContext context = default);
    /// <summary>
    /// The command puts OutletId first, while the client's CreateVoucher takes the voucher basis id
    /// first.
    /// </summary>
    Task<CreateVoucherCommandResponse> CreateVoucher(CreateVoucherCommand command, CallContext context = default);
    Task<CreateSettlementReportVoucherCommandResponse> CreateSettlementReportVoucher(CreateSettlementReportVoucherCommand command, CallContext context = default);
    Task<DetailSalesStartDateResponse> GetVoucherBasisSalesStartDate(DetailSalesStartDateQuery query, CallContext context = default);
}
