/*
 * Contract for the voucher basis gRPC client: listing and reading voucher bases, reading a basis's
 * sales start date, and creating vouchers from a basis or from a settlement report. Every method
 * takes an outlet id, a correlation id provider whose id is sent as a header when set, and a
 * cancellation token.
 */
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Commands.CreateSettlementReportVoucher;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Commands.CreateVoucher;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.Detail;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.DetailList;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.DetailSalesStartDate;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Voucher.Communication.Client.VoucherBases;
public interface IVoucherBasesClient
{
    /// <summary>
    /// The published start and end dates bound the listing; both are passed to the query unchanged.
    /// </summary>
    Task<DetailListVoucherBasisQueryResponse> ListVoucherBasis(Guid outletId, DateTime publishedStartDate, DateTime publishedEndDate, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    Task<DetailVoucherBasisQueryResponse> GetVoucherBasis(Guid id, Guid outletId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    Task<CreateVoucherCommandResponse> CreateVoucher(Guid voucherBasisId, Guid outletId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    Task<CreateSettlementReportVoucherCommandResponse> CreateSettlementReportVoucher(Guid settlementReportId, Guid outletId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    Task<DetailSalesStartDateResponse> GetVoucherBasisSalesStartDate(Guid id, Guid outletId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
